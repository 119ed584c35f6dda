// Stand-in for eDocument's core service (eDocument.Core.Services.CoreService): templates and
// categories read from the configuration's data file, instances kept in memory per configuration.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Text;
using System.Threading;
using System.Web.Configuration;
using System.Web.Hosting;
using System.Web.Script.Serialization;
using System.Xml.Linq;

namespace eDocument.Core.Services
{
	/// <summary>
	/// The eDocument core for one configuration section (<see cref="Config"/>).
	/// </summary>
	public class CoreService
	{
		/// <summary>The workflow status a submitted instance gets.</summary>
		public const string Innsendt = "innsendt";

		private static readonly List<Service.Instance> instances = new List<Service.Instance>();
		private static int sequence;
		private readonly string configurationSectionName;

		public CoreService(string configurationSectionName)
		{
			this.configurationSectionName = configurationSectionName;
		}

		/// <summary>The core of no configuration: finds the instances of all configurations.</summary>
		public static CoreService Default
		{
			get { return new CoreService(null); }
		}

		public Service.GetTemplatesResponse GetTemplates()
		{
			return new Service.GetTemplatesResponse { Templates = Load().Templates };
		}

		/// <summary>
		/// The templates in the category, or with exclude those not in it. The first id is not
		/// used by the stand-in.
		/// </summary>
		public Service.GetTemplatesResponse GetTemplates(Guid repositoryId, Guid categoryId, bool exclude)
		{
			var data = Load();
			if (!data.Categories.Any(c => c.Id == categoryId))
				return Fail<Service.GetTemplatesResponse>("UnknownCategory", "Category " + categoryId + " not found.");
			return new Service.GetTemplatesResponse { Templates = data.Templates.Where(t => t.CategoryIds.Contains(categoryId) != exclude).ToArray() };
		}

		/// <summary>
		/// For the viewer: the template of that name, if this configuration serves it.
		/// </summary>
		public Service.GetTemplateResponse GetTemplate(string templateName)
		{
			var template = Load().Templates.FirstOrDefault(t => t.Name == templateName);
			if (template == null)
				return Fail<Service.GetTemplateResponse>("UnknownTemplate", "Template '" + templateName + "' not found.");
			return new Service.GetTemplateResponse { Template = template };
		}

		public Service.GetCategoriesResponse GetCategories()
		{
			return new Service.GetCategoriesResponse { Categories = Load().Categories };
		}

		public Service.GetInstancesResponse GetSavedInstances(string username)
		{
			return new Service.GetInstancesResponse { Instances = Find(i => Owns(username, i) && i.Status == Service.Instance.Saved) };
		}

		public Service.GetInstancesResponse GetSubmittedInstances(string username)
		{
			return new Service.GetInstancesResponse { Instances = Find(i => Owns(username, i) && i.Status == Service.Instance.Submitted) };
		}

		public Service.GetInstancesResponse GetInstancesByWorkflowStatus(string workflowStatus)
		{
			return new Service.GetInstancesResponse { Instances = Find(i => i.WorkflowStatus == workflowStatus) };
		}

		/// <summary>Deletes the user's instance; the last id is not used by the stand-in.</summary>
		public Service.DeleteInstanceResponse DeleteInstance(Guid instanceId, string username, Guid repositoryId)
		{
			var instance = Find(i => i.Id == instanceId && Owns(username, i)).FirstOrDefault();
			if (instance == null) return Fail<Service.DeleteInstanceResponse>("UnknownInstance", "Instance " + instanceId + " not found.");
			lock (instances) instances.Remove(instance);
			return new Service.DeleteInstanceResponse();
		}

		public Service.GetInstanceResponse GetInstanceMeta(string referenceNumber)
		{
			var instance = Find(i => referenceNumber != null && i.ReferenceNumber == referenceNumber).FirstOrDefault();
			if (instance == null) return Fail<Service.GetInstanceResponse>("UnknownInstance", "Instance '" + referenceNumber + "' not found.");
			return new Service.GetInstanceResponse { Instance = instance.Copy() };
		}

		/// <summary>
		/// For the viewer (resume): a copy of the user's instance.
		/// </summary>
		public Service.GetInstanceResponse GetInstance(Guid instanceId, string username)
		{
			var instance = Find(i => i.Id == instanceId && Owns(username, i)).FirstOrDefault();
			if (instance == null) return Fail<Service.GetInstanceResponse>("UnknownInstance", "Instance " + instanceId + " not found.");
			return new Service.GetInstanceResponse { Instance = instance.Copy() };
		}

		/// <summary>The instance's XML; the last id is not used by the stand-in.</summary>
		public Service.GetInstanceXmlResponse GetInstanceXml(Guid instanceId, Guid repositoryId)
		{
			var instance = Find(i => i.Id == instanceId).FirstOrDefault();
			if (instance == null) return Fail<Service.GetInstanceXmlResponse>("UnknownInstance", "Instance " + instanceId + " not found.");
			return new Service.GetInstanceXmlResponse { Xml = instance.ToXml(), ReferenceNumber = instance.ReferenceNumber };
		}

		/// <summary>
		/// A PDF of the user's instance, or (no user) of the serialized model
		/// (<see cref="Service.Instance.ToXml"/>) of that instance. The culture and the id are not
		/// used by the stand-in.
		/// </summary>
		public Service.GetInstancePdfResponse GetInstancePdf(Guid instanceId, string username, string culture, Guid repositoryId, string sessionModel)
		{
			var instance = string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(sessionModel)
				? Service.Instance.FromXml(sessionModel)
				: Find(i => Owns(username, i)).FirstOrDefault(i => i.Id == instanceId);
			if (instance == null || instance.Id != instanceId)
				return Fail<Service.GetInstancePdfResponse>("UnknownInstance", "Instance " + instanceId + " not found.");
			return new Service.GetInstancePdfResponse { PdfBinary = Pdf(instance), ReferenceNumber = instance.ReferenceNumber };
		}

		/// <summary>The user's saved and submitted instances as JSON; the last argument is not used by the stand-in.</summary>
		public Service.GetSubmitUserDataResponse GetSubmitUserData(string username, string reserved)
		{
			return new Service.GetSubmitUserDataResponse { Json = new JavaScriptSerializer().Serialize(Find(i => Owns(username, i))) };
		}

		/// <summary>Deletes all the user's instances; the last argument is not used by the stand-in.</summary>
		public Service.DeleteSubmitUserDataResponse DeleteSubmitUserData(string username, string reserved)
		{
			lock (instances) instances.RemoveAll(i => InSection(i) && Owns(username, i));
			return new Service.DeleteSubmitUserDataResponse();
		}

		/// <summary>
		/// For the viewer: stores a copy of the instance as saved for its Owner (a new one, Id
		/// Guid.Empty, gets an Id and CreatedOn; one with a stored Id replaces it).
		/// </summary>
		public Service.GetInstanceResponse SaveInstance(Service.Instance instance)
		{
			if (string.IsNullOrEmpty(instance.Owner))
				return Fail<Service.GetInstanceResponse>("NoOwner", "A saved instance needs an owner.");
			instance.Status = Service.Instance.Saved;
			instance.SavedOn = DateTime.Now;
			return Store(instance);
		}

		/// <summary>
		/// For the viewer: submits the instance (anonymously when Owner is null): it gets a new
		/// reference number, the workflow status "innsendt" and SubmittedOn, and is stored as
		/// SaveInstance does. Its ToXml() is the serialized model (CoreModel).
		/// </summary>
		public Service.GetInstanceResponse SubmitInstance(Service.Instance instance)
		{
			instance.Status = Service.Instance.Submitted;
			instance.WorkflowStatus = Innsendt;
			instance.SubmittedOn = DateTime.Now;
			instance.ReferenceNumber = DateTime.Now.ToString("yyyyMMdd") + "-" + Interlocked.Increment(ref sequence).ToString("D5");
			return Store(instance);
		}

		private Service.GetInstanceResponse Store(Service.Instance instance)
		{
			if (Load().Templates.All(t => t.Name != instance.TemplateName))
				return Fail<Service.GetInstanceResponse>("UnknownTemplate", "Template '" + instance.TemplateName + "' not found.");
			lock (instances)
			{
				var stored = instances.FirstOrDefault(i => i.Id == instance.Id && instance.Id != Guid.Empty);
				if (stored != null && stored.Owner != instance.Owner)
					return Fail<Service.GetInstanceResponse>("UnknownInstance", "Instance " + instance.Id + " not found.");
				if (stored != null) instances.Remove(stored);
				if (instance.Id == Guid.Empty)
				{
					instance.Id = Guid.NewGuid();
					instance.CreatedOn = DateTime.Now;
				}
				instance.ConfigurationSectionName = configurationSectionName;
				instances.Add(instance.Copy());
			}
			return new Service.GetInstanceResponse { Instance = instance };
		}

		private static bool Owns(string username, Service.Instance instance)
		{
			return !string.IsNullOrEmpty(username) && instance.Owner == username;
		}

		private bool InSection(Service.Instance instance)
		{
			return configurationSectionName == null || instance.ConfigurationSectionName == configurationSectionName;
		}

		private Service.Instance[] Find(Func<Service.Instance, bool> match)
		{
			lock (instances) return instances.Where(i => InSection(i) && match(i)).ToArray();
		}

		private static T Fail<T>(string errorCode, string message) where T : Service.Response, new()
		{
			return new T { ErrorCode = errorCode, Message = message };
		}

		private class Data
		{
			public Service.Template[] Templates;
			public Service.Category[] Categories;
		}

		/// <summary>The templates and categories of the data file that this configuration serves.</summary>
		private Data Load()
		{
			var config = configurationSectionName == null ? null : WebConfigurationManager.GetSection(configurationSectionName) as Config;
			if (config == null) throw new ConfigurationErrorsException("No eDocument configuration named '" + configurationSectionName + "'.");
			var root = XDocument.Load(config.DataFile.StartsWith("~") ? HostingEnvironment.MapPath(config.DataFile) : config.DataFile).Root;
			var templates = Config.Split(config.Templates);
			var categories = Config.Split(config.Categories);
			return new Data
			{
				Categories = root.Elements("category").Where(c => categories.Contains((string)c.Attribute("name")))
					.Select(c => new Service.Category { Id = (Guid)c.Attribute("id"), Name = (string)c.Attribute("name") }).ToArray(),
				Templates = root.Elements("template").Where(t => templates.Contains((string)t.Attribute("name"))).Select(t => new Service.Template
				{
					Name = (string)t.Attribute("name"),
					Titles = Text(t, "title"),
					SecurityLevel = (int?)t.Attribute("securityLevel") ?? 0,
					Cultures = Config.Split((string)t.Attribute("cultures")),
					Guidance = Text(t, "guidance"),
					ReceiptText = Text(t, "receipt"),
					CategoryIds = Config.Split((string)t.Attribute("categories")).Select(Guid.Parse).ToArray(),
					Pages = t.Elements("page").Select(p => new Service.Page
					{
						Titles = Text(p, "title"),
						Fields = p.Elements("field").Select(f => new Service.Field
						{
							Name = (string)f.Attribute("name"),
							Labels = Text(f, "label"),
							Mandatory = (bool?)f.Attribute("mandatory") ?? false,
							Format = (string)f.Attribute("format"),
						}).ToArray(),
					}).ToArray(),
				}).ToArray(),
			};
		}

		private static Service.Text Text(XElement parent, string name)
		{
			var text = new Service.Text();
			foreach (var e in parent.Elements(name)) text[(string)e.Attribute("culture") ?? ""] = e.Value.Trim();
			return text;
		}

		/// <summary>A one-page PDF listing the instance's template, reference number and values.</summary>
		private static byte[] Pdf(Service.Instance instance)
		{
			var lines = new List<string> { instance.TemplateName, instance.ReferenceNumber ?? "" };
			lines.AddRange(instance.Values.Select(v => v.Key + ": " + v.Value));
			var content = "BT /F1 12 Tf 16 TL 50 800 Td" + string.Concat(lines.Select(l => " (" + l.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ") '")) + " ET";
			var objects = new[]
			{
				"<< /Type /Catalog /Pages 2 0 R >>",
				"<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
				"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
				"<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
				"<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream",
			};
			// Latin-1: one byte a character, so lengths are byte offsets.
			var pdf = new StringBuilder("%PDF-1.4\n");
			var offsets = new List<int>();
			for (int i = 0; i < objects.Length; i++)
			{
				offsets.Add(pdf.Length);
				pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
			}
			int xref = pdf.Length;
			pdf.Append("xref\n0 ").Append(objects.Length + 1).Append("\n0000000000 65535 f \n");
			foreach (var offset in offsets) pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
			pdf.Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
			return Encoding.GetEncoding(28591).GetBytes(pdf.ToString());
		}
	}
}
