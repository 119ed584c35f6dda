/*
 * Base for results of PKI operations such as authenticate and sign. It adds result codes, a
 * message, outcome flags, request and result identifiers, and the authenticated user to the
 * timestamp and parameter bag inherited from Result. ToString chains upward: it first emits
 * Result's timestamp, then its own fields, then the user's text when a user is set.
 */
using System;
using Brevity;

namespace galneLin.SecurityServer.Web.Services.Model
{
	/// <summary>
	/// Summary description for PkiOperationResult.
	/// </summary>
	[Serializable]
	public abstract class PkiOperationResult : Result
	{
		private AuthenticatedUser authenticatedUser;
		/// <summary>
		/// Both Guids default to Guid.Empty until assigned, and ToString prints them in that form.
		/// </summary>
		private Guid requestID;
		private Guid resultID;
		/// <summary>
		/// The three flags, isUserAborted, isTimeout and isSuccess, are independent. Nothing here
		/// keeps them mutually exclusive.
		/// </summary>
		private bool isUserAborted;
		private bool isTimeout;
		private bool isSuccess;
		private string detailedResultCode;
		private string resultCode;
		private string message;

		public string ResultCode
		{
			get
			{
				return resultCode;
			}
			set
			{
				resultCode = value;
			}
		}
		
		public string DetailedResultCode
		{
			get
			{
				return detailedResultCode;
			}
			set
			{
				detailedResultCode = value;
			}
		}
		
		public string Message
		{
			get
			{
				return message;
			}
			set
			{
				message = value;
			}
		}
		
		public bool IsTimeout
		{
			get
			{
				return isTimeout;
			}
			set
			{
				isTimeout = value;
			}
		}
		
		public bool IsUserAborted
		{
			get
			{
				return isUserAborted;
			}
			set
			{
				isUserAborted = value;
			}
		}
		
		public AuthenticatedUser AuthenticatedUser
		{
			get
			{
				return authenticatedUser;
			}
			set
			{
				authenticatedUser = value;
			}
		}
		
		public Guid RequestID
		{
			get
			{
				return requestID;
			}
			set
			{
				requestID = value;
			}
		}
		
		public Guid ResultID
		{
			get
			{
				return resultID;
			}
			set
			{
				resultID = value;
			}
		}
		
		public bool IsSuccess
		{
			get
			{
				return isSuccess;
			}
			set
			{
				isSuccess = value;
			}
		}

		/// <summary>
		/// The string fields start empty rather than null, so readers get "" and ToString prints
		/// "[]" even when no code or message was ever set.
		/// </summary>
		public PkiOperationResult()
		{
			message = string.Empty;
			detailedResultCode = string.Empty;
			resultCode = string.Empty;
		}

		public override string ToString()
		{
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(20);

			stringBuilder.Append(base.ToString());
			
			stringBuilder.Append("PkiOperationResult.ResultCode = [");
			stringBuilder.Append(this.ResultCode);
			stringBuilder.Append("] ");

			stringBuilder.Append("PkiOperationResult.DetailedResultCode = [");
			stringBuilder.Append(this.DetailedResultCode);
			stringBuilder.Append("] ");

			stringBuilder.Append("PkiOperationResult.Message = [");
			stringBuilder.Append(this.Message);
			stringBuilder.Append("] ");

			stringBuilder.Append("PkiOperationResult.IsTimeout = [");
			stringBuilder.Append(this.IsTimeout);
			stringBuilder.Append("] ");

			stringBuilder.Append("PkiOperationResult.IsUserAborted = [");
			stringBuilder.Append(this.IsUserAborted);
			stringBuilder.Append("] ");
			
			stringBuilder.Append("PkiOperationResult.RequestID = [");
			stringBuilder.Append(this.RequestID);
			stringBuilder.Append("] ");
			
			stringBuilder.Append("PkiOperationResult.ResultID = [");
			stringBuilder.Append(this.ResultID);
			stringBuilder.Append("] ");
			
			stringBuilder.Append("PkiOperationResult.IsSuccess = [");
			stringBuilder.Append(this.IsSuccess);
			stringBuilder.Append("] ");
			
			// Append(object) calls AuthenticatedUser.ToString. That adds its name fields and then
			// SecurityLevel after IsSuccess, with no extra separator because each part already
			// ends in "] ".
			if (this.AuthenticatedUser != null)
				stringBuilder.Append(this.AuthenticatedUser);

			return stringBuilder.ToString();
		}
	}
}
