// Stand-in for eDocument's viewer events (eDocument.Viewer.Events): the event data the pages read.
using System;
using System.Globalization;

namespace eDocument.Viewer.Events
{
	public class ViewerEventArgs : EventArgs { }
	public class DelayedSaveEventArgs : ViewerEventArgs { }
	public class SubmittingEventArgs : ViewerEventArgs { }

	public class SubmittedEventArgs : ViewerEventArgs
	{
		public Guid eDocumentInstanceID { get; set; }
		/// <summary>The serialized model of the submitted instance.</summary>
		public string CoreModel { get; set; }
		public string TemplateName { get; set; }
		public string ReferenceNumber { get; set; }
		/// <summary>The template's own receipt text (null when it has none).</summary>
		public string ReceiptText { get; set; }
	}

	public class ErrorInformation
	{
		public string Message { get; set; }
		public string ErrorCode { get; set; }
	}

	public class ViewerErrorEventArgs : ViewerEventArgs
	{
		public ErrorInformation ErrorInformation { get; set; }
	}

	public class SelectedCultureChangedArgs : ViewerEventArgs
	{
		public CultureInfo Culture { get; set; }
	}

	public class RequiresHigherSecurityLevelArgs : ViewerEventArgs
	{
		public int? CurrentSecurityLevel { get; set; }
		public int RequiredSecurityLevel { get; set; }
	}

	public class AuthorizeEventArgs : ViewerEventArgs
	{
		public bool IsAuthorized { get; set; }
	}
}
