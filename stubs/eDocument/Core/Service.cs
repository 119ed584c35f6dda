// Stand-in for eDocument's service contract (eDocument.Core.Services.Service): the data types of
// templates, categories and instances, and the responses of CoreService.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace eDocument.Core.Services
{
	/// <summary>
	/// Data types and responses of <see cref="CoreService"/>.
	/// </summary>
	public static class Service
	{
		/// <summary>What every response has: IsSuccess, or else Message and ErrorCode.</summary>
		public abstract class Response
		{
			public bool IsSuccess { get { return ErrorCode == null; } }
			public string Message { get; set; }
			public string ErrorCode { get; set; }
		}

		public class GetTemplatesResponse : Response { public Template[] Templates { get; set; } }
		public class GetTemplateResponse : Response { public Template Template { get; set; } }
		public class GetCategoriesResponse : Response { public Category[] Categories { get; set; } }
		public class GetInstancesResponse : Response { public Instance[] Instances { get; set; } }
		/// <summary>One instance: GetInstanceMeta, GetInstance, SaveInstance, SubmitInstance.</summary>
		public class GetInstanceResponse : Response { public Instance Instance { get; set; } }
		public class DeleteInstanceResponse : Response { }
		public class GetInstanceXmlResponse : Response { public string Xml { get; set; } public string ReferenceNumber { get; set; } }
		public class GetInstancePdfResponse : Response { public byte[] PdfBinary { get; set; } public string ReferenceNumber { get; set; } }
		public class GetSubmitUserDataResponse : Response { public string Json { get; set; } }
		public class DeleteSubmitUserDataResponse : Response { }

		/// <summary>A text in one or more cultures (key: culture name, "" when the data file gives none).</summary>
		public class Text : Dictionary<string, string>
		{
			/// <summary>The text in the culture, else in its language, else the first one (null if none).</summary>
			public string Get(string culture)
			{
				string text;
				if (culture != null && TryGetValue(culture, out text)) return text;
				string language = (culture ?? "").Split('-')[0];
				foreach (var pair in this) if (pair.Key.Split('-')[0] == language) return pair.Value;
				return Values.FirstOrDefault();
			}
		}

		public class Category
		{
			public Guid Id { get; set; }
			public string Name { get; set; }
		}

		/// <summary>A form: its pages of fields, in the cultures it lists (the first is its default).</summary>
		public class Template
		{
			public string Name { get; set; }
			public Text Titles { get; set; }
			/// <summary>The title in the template's default culture.</summary>
			public string Title { get { return Titles.Get(Cultures.FirstOrDefault()); } }
			/// <summary>The security level a visitor needs (0: none).</summary>
			public int SecurityLevel { get; set; }
			public string[] Cultures { get; set; }
			public string Language { get { return string.Join(", ", Cultures); } }
			/// <summary>Guidance text (empty when none).</summary>
			public Text Guidance { get; set; }
			/// <summary>The template's own receipt text (empty when none: the site's receipt is shown).</summary>
			public Text ReceiptText { get; set; }
			public Guid[] CategoryIds { get; set; }
			public Page[] Pages { get; set; }
		}

		public class Page
		{
			public Text Titles { get; set; }
			public Field[] Fields { get; set; }
		}

		public class Field
		{
			/// <summary>The key of the field's value in Instance.Values.</summary>
			public string Name { get; set; }
			public Text Labels { get; set; }
			public bool Mandatory { get; set; }
			/// <summary>A regular expression a non-empty value must match (null: any).</summary>
			public string Format { get; set; }
		}

		/// <summary>A filled-in form, saved by its owner or submitted.</summary>
		public class Instance
		{
			public const string Saved = "saved";
			public const string Submitted = "submitted";

			public Guid Id { get; set; }
			public string TemplateName { get; set; }
			public string ConfigurationSectionName { get; set; }
			/// <summary>The user who owns it (null: submitted anonymously).</summary>
			public string Owner { get; set; }
			/// <summary>Field name to value.</summary>
			public Dictionary<string, string> Values { get; set; } = new Dictionary<string, string>();
			/// <summary><see cref="Saved"/> or <see cref="Submitted"/>.</summary>
			public string Status { get; set; }
			public string ReferenceNumber { get; set; }
			public string WorkflowStatus { get; set; }
			public DateTime CreatedOn { get; set; }
			public DateTime? SavedOn { get; set; }
			public DateTime? SubmittedOn { get; set; }

			/// <summary>
			/// The instance as XML (its values); also the serialized model the viewer hands over
			/// as CoreModel, read back by <see cref="FromXml"/>.
			/// </summary>
			public string ToXml()
			{
				return new XElement("instance", new XAttribute("id", Id), new XAttribute("template", TemplateName ?? ""),
					Owner == null ? null : new XAttribute("owner", Owner),
					ReferenceNumber == null ? null : new XAttribute("referenceNumber", ReferenceNumber),
					Values.Select(v => new XElement("value", new XAttribute("name", v.Key), v.Value))).ToString();
			}

			/// <summary>An instance read from <see cref="ToXml"/>'s form.</summary>
			public static Instance FromXml(string xml)
			{
				var e = XElement.Parse(xml);
				return new Instance
				{
					Id = (Guid)e.Attribute("id"),
					TemplateName = (string)e.Attribute("template"),
					Owner = (string)e.Attribute("owner"),
					ReferenceNumber = (string)e.Attribute("referenceNumber"),
					Values = e.Elements("value").ToDictionary(v => (string)v.Attribute("name"), v => v.Value),
				};
			}

			internal Instance Copy()
			{
				var copy = (Instance)MemberwiseClone();
				copy.Values = new Dictionary<string, string>(Values);
				return copy;
			}
		}
	}
}
