// Stand-in for eDocument's viewer model control (eDocument.Viewer.Model.ViewerModel): runs a form
// of a core template (new, or a user's saved instance resumed), kept in the session, rendered into
// the page's viewer controls and moved on by its navigator buttons.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using eDocument.Core.Services;
using eDocument.Viewer.Controls;
using eDocument.Viewer.Events;

namespace eDocument.Viewer.Model
{
	/// <summary>
	/// The control that runs a form: opens the template named by Template= or resumes the saved
	/// instance given by eDocumentInstanceID=; the form is kept in the session under <see cref="SessionKey"/>.
	/// </summary>
	public class ViewerModel : Control
	{
		/// <summary>The session key of the form being filled in.</summary>
		public const string SessionKey = "eDocument.Viewer.Model";

		/// <summary>The form being filled in.</summary>
		private class State
		{
			public string Key;
			public string ConfigurationSectionName;
			public Service.Template Template;
			public Service.Instance Instance;
			/// <summary>The current page; Template.Pages.Length is the summary.</summary>
			public int Page;
		}

		private readonly List<NavigatorButton> buttons = new List<NavigatorButton>();
		private readonly Dictionary<string, string> errors = new Dictionary<string, string>();
		private State form;

		/// <summary>The logged-in visitor (null: anonymous).</summary>
		public string SubmitUserUsername { get; set; }
		/// <summary>The visitor's security level (null: none).</summary>
		public int? SecurityLevel { get; set; }
		public string ConfigurationSectionName { get; set; }
		public DocumentTitle ViewerDocumentTitle { get; set; }
		public GuidanceBox ViewerGuidanceBox { get; set; }

		public event EventHandler Initialized;
		public event EventHandler<SubmittingEventArgs> Submitting;
		public event EventHandler<SubmittedEventArgs> Submitted;
		public event EventHandler<ViewerEventArgs> Saved;
		public event EventHandler<DelayedSaveEventArgs> DelayedSave;
		public event EventHandler<ViewerEventArgs> Aborted;
		public event EventHandler<ViewerErrorEventArgs> Error;
		public event EventHandler<SelectedCultureChangedArgs> EffectiveUICultureChanged;
		public event EventHandler<RequiresHigherSecurityLevelArgs> HigherSecurityLevelRequired;
		public event EventHandler<ViewerEventArgs> ResumeAuthenticationRequired;
		/// <summary>Before a saved instance is resumed; with no handler it is allowed.</summary>
		public event EventHandler<AuthorizeEventArgs> AuthorizationRequired;

		/// <summary>A button the model acts on (its <see cref="NavigatorButton.Action"/>).</summary>
		public void AddNavigatorButton(NavigatorButton button)
		{
			buttons.Add(button);
			button.Click += (s, e) => Navigate(button.Action);
		}

		/// <summary>Drops the session's form.</summary>
		public static void Clear()
		{
			HttpContext.Current.Session.Remove(SessionKey);
		}

		/// <summary>Saves the session's form for the user (after a delayed save).</summary>
		public static void Save(string username)
		{
			var form = HttpContext.Current.Session[SessionKey] as State;
			if (form == null) return;
			form.Instance.Owner = username;
			var saved = new CoreService(form.ConfigurationSectionName).SaveInstance(form.Instance);
			if (!saved.IsSuccess) throw new InvalidOperationException(saved.Message);
			Clear();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			var request = Page.Request;
			string key = request.QueryString["Template"] + "|" + request.QueryString["eDocumentInstanceID"];
			form = Context.Session[SessionKey] as State;
			if (form == null || form.Key != key)
			{
				Open(key);
				return;
			}
			if (!Page.IsPostBack) return;
			var section = Find<Section>(Page);
			if (form.Page < form.Template.Pages.Length)
				foreach (var field in form.Template.Pages[form.Page].Fields)
				{
					string value = request.Form[section.UniqueID + "$" + field.Name];
					if (value != null) form.Instance.Values[field.Name] = value.Trim();
				}
			var cultures = Find<CultureList>(Page);
			string culture = cultures == null ? null : request.Form[cultures.UniqueID];
			if (culture != null && form.Template.Cultures.Contains(culture) && EffectiveUICultureChanged != null)
				EffectiveUICultureChanged(this, new SelectedCultureChangedArgs { Culture = CultureInfo.GetCultureInfo(culture) });
		}

		private void Open(string key)
		{
			form = null;
			var core = new CoreService(ConfigurationSectionName);
			string templateName = Page.Request.QueryString["Template"];
			string id = Page.Request.QueryString["eDocumentInstanceID"];
			Service.Instance instance = null;
			if (id != null)
			{
				if (string.IsNullOrEmpty(SubmitUserUsername))
				{
					if (ResumeAuthenticationRequired != null) ResumeAuthenticationRequired(this, new ViewerEventArgs());
					return;
				}
				var authorize = new AuthorizeEventArgs { IsAuthorized = AuthorizationRequired == null };
				if (AuthorizationRequired != null) AuthorizationRequired(this, authorize);
				if (!authorize.IsAuthorized)
				{
					Fail("NotAuthorized", "Not authorized to open instance " + id + ".");
					return;
				}
				Guid instanceId;
				Guid.TryParse(id, out instanceId);
				var resumed = core.GetInstance(instanceId, SubmitUserUsername);
				if (!resumed.IsSuccess)
				{
					Fail(resumed.ErrorCode, resumed.Message);
					return;
				}
				instance = resumed.Instance;
				templateName = instance.TemplateName;
			}
			var template = core.GetTemplate(templateName);
			if (!template.IsSuccess)
			{
				Fail(template.ErrorCode, template.Message);
				return;
			}
			if (template.Template.SecurityLevel > (SecurityLevel ?? 0))
			{
				if (HigherSecurityLevelRequired != null)
					HigherSecurityLevelRequired(this, new RequiresHigherSecurityLevelArgs { CurrentSecurityLevel = SecurityLevel, RequiredSecurityLevel = template.Template.SecurityLevel });
				return;
			}
			form = new State { Key = key, ConfigurationSectionName = ConfigurationSectionName, Template = template.Template, Instance = instance ?? new Service.Instance { TemplateName = templateName } };
			Context.Session[SessionKey] = form;
			if (Initialized != null) Initialized(this, EventArgs.Empty);
		}

		private void Navigate(NavigatorAction action)
		{
			if (form == null) return;
			var core = new CoreService(form.ConfigurationSectionName);
			if (action == NavigatorAction.Previous && form.Page > 0)
				form.Page--;
			else if (action == NavigatorAction.Abort)
			{
				Close();
				if (Aborted != null) Aborted(this, new ViewerEventArgs());
			}
			else if (action == NavigatorAction.Next && form.Page < form.Template.Pages.Length)
			{
				if (Validate()) form.Page++;
			}
			else if (action == NavigatorAction.Next)
			{
				if (Submitting != null) Submitting(this, new SubmittingEventArgs());
				if (!string.IsNullOrEmpty(SubmitUserUsername)) form.Instance.Owner = SubmitUserUsername;
				var submitted = core.SubmitInstance(form.Instance);
				if (!submitted.IsSuccess)
				{
					Fail(submitted.ErrorCode, submitted.Message);
					return;
				}
				var instance = submitted.Instance;
				string receipt = form.Template.ReceiptText.Get(CultureInfo.CurrentUICulture.Name);
				Close();
				if (Submitted != null)
					Submitted(this, new SubmittedEventArgs { eDocumentInstanceID = instance.Id, CoreModel = instance.ToXml(), TemplateName = instance.TemplateName, ReferenceNumber = instance.ReferenceNumber, ReceiptText = receipt });
			}
			else if (action == NavigatorAction.SaveAndExit && string.IsNullOrEmpty(SubmitUserUsername))
			{
				if (DelayedSave != null) DelayedSave(this, new DelayedSaveEventArgs());
			}
			else if (action == NavigatorAction.SaveAndExit)
			{
				form.Instance.Owner = SubmitUserUsername;
				var saved = core.SaveInstance(form.Instance);
				if (!saved.IsSuccess)
				{
					Fail(saved.ErrorCode, saved.Message);
					return;
				}
				Close();
				if (Saved != null) Saved(this, new ViewerEventArgs());
			}
		}

		/// <summary>Checks the current page's fields (mandatory, format); the errors are shown by the fields.</summary>
		private bool Validate()
		{
			foreach (var field in form.Template.Pages[form.Page].Fields)
			{
				string value;
				form.Instance.Values.TryGetValue(field.Name, out value);
				if (field.Mandatory && string.IsNullOrEmpty(value))
					errors[field.Name] = HttpContext.GetGlobalResourceObject("Resource", "eDocument_Viewer_MissingMandatoryField") as string;
				else if (!string.IsNullOrEmpty(value) && field.Format != null && !Regex.IsMatch(value, field.Format))
					errors[field.Name] = HttpContext.GetGlobalResourceObject("Resource", "eDocument_Viewer_IncorrectInputFormat") as string;
			}
			return errors.Count == 0;
		}

		private void Close()
		{
			Clear();
			form = null;
		}

		private void Fail(string errorCode, string message)
		{
			form = null;
			if (Error != null) Error(this, new ViewerErrorEventArgs { ErrorInformation = new ErrorInformation { Message = message, ErrorCode = errorCode } });
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			if (form == null) return;
			string culture = CultureInfo.CurrentUICulture.Name;
			var template = form.Template;
			var pages = template.Pages;
			bool summary = form.Page == pages.Length;
			Func<int, string> title = i => i == pages.Length ? "Oppsummering" : pages[i].Titles.Get(culture);
			Render(ViewerDocumentTitle, w => w.Write(Encode(template.Titles.Get(culture))));
			Render(ViewerGuidanceBox, w => w.Write(Encode(template.Guidance.Get(culture))));
			Render(Find<PageTitle>(Page), w => w.Write(Encode(title(form.Page))));
			Render(Find<Navigation>(Page), w => w.Write("<ol>" + string.Concat(Enumerable.Range(0, pages.Length + 1)
				.Select(i => i == form.Page ? "<li><strong>" + Encode(title(i)) + "</strong></li>" : "<li>" + Encode(title(i)) + "</li>")) + "</ol>"));
			var cultures = Find<CultureList>(Page);
			Render(cultures, w => w.Write(string.Concat(template.Cultures.Select(c => "<input type=\"submit\" name=\"" + cultures.UniqueID + "\" value=\"" + Encode(c) + "\" /> "))));
			var section = Find<Section>(Page);
			Render(section, w =>
			{
				if (summary)
					w.Write("<dl>" + string.Concat(pages.SelectMany(p => p.Fields).Select(f => "<dt>" + Encode(f.Labels.Get(culture)) + "</dt><dd>" + Encode(Value(f)) + "</dd>")) + "</dl>");
				else
					foreach (var f in pages[form.Page].Fields)
					{
						string error;
						errors.TryGetValue(f.Name, out error);
						w.Write("<p><label for=\"{0}_{1}\">{2}{3}</label> <input type=\"text\" id=\"{0}_{1}\" name=\"{4}${1}\" value=\"{5}\" /> {6}</p>",
							section.ClientID, Encode(f.Name), Encode(f.Labels.Get(culture)), f.Mandatory ? " *" : "", section.UniqueID, Encode(Value(f)), error == null ? "" : "<strong>" + Encode(error) + "</strong>");
					}
			});
			foreach (var button in buttons.OfType<ForwardSummarySubmitNavigatorButton>())
				button.Text = summary ? "Send inn" : form.Page == pages.Length - 1 ? "Oppsummering" : "Neste";
		}

		private string Value(Service.Field field)
		{
			string value;
			return form.Instance.Values.TryGetValue(field.Name, out value) ? value : "";
		}

		private static string Encode(string text)
		{
			return HttpUtility.HtmlEncode(text ?? "");
		}

		private static void Render(Control control, Action<HtmlTextWriter> render)
		{
			if (control != null) control.SetRenderMethodDelegate((w, c) => render(w));
		}

		private static T Find<T>(Control parent) where T : Control
		{
			foreach (Control child in parent.Controls)
			{
				var found = child as T ?? Find<T>(child);
				if (found != null) return found;
			}
			return null;
		}
	}
}
