/*
 * Carries a Buypass authentication outcome: a numeric result code, an error message, certificate
 * identity fields and a smart-card contact flag. ToString lists all six values in a fixed labelled
 * order.
 */
using System;

namespace galneLin.SecurityServer.Web.Services.Model.Buypass
{
	/// <summary>
	/// Summary description for AuthenticateResult.
	/// </summary>
	[Serializable]
	public sealed class AuthenticateResult
	{
		/// <summary>
		/// An int that defaults to 0 when it is never assigned.
		/// </summary>
		private int _resultCode;
		private string _errorMessage;
		/// <summary>
		/// Exposed publicly as CertificateAuthorityDistinguishedName.
		/// </summary>
		private string _cadn;
		private string _commonName;
		private string _serial;
		/// <summary>
		/// Defaults to false, so an unset result reads as if card contact did not fail.
		/// </summary>
		private bool _failedToEstablishSmartCardContact;

		public bool FailedToEstablishSmartCardContact
		{
			get
			{
				return _failedToEstablishSmartCardContact;
			}
			set
			{
				_failedToEstablishSmartCardContact = value;
			}
		}

		public string CertificateAuthorityDistinguishedName
		{
			get
			{
				return _cadn;
			}
			set
			{
				_cadn = value;
			}
		}

		public string CommonName
		{
			get
			{
				return _commonName;
			}
			set
			{
				_commonName = value;
			}
		}

		public string Serial
		{
			get
			{
				return _serial;
			}
			set
			{
				_serial = value;
			}
		}

		public int ResultCode
		{
			get
			{
				return _resultCode;
			}
			set
			{
				_resultCode = value;
			}
		}

		public string ErrorMessage
		{
			get
			{
				return _errorMessage;
			}
			set
			{
				_errorMessage = value;
			}
		}

		/// <summary>
		/// Null strings add nothing, which leaves an empty "[]". The bool prints as "True" or
		/// "False". For example, a fresh instance yields "ResultCode = [0] ...
		/// FailedToEstablishSmartCardContact = [False] ".
		/// </summary>
		public override string ToString()
		{
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
			
			stringBuilder.Append("ResultCode = [");
			stringBuilder.Append(this.ResultCode);
			stringBuilder.Append("] ");
			
			stringBuilder.Append("CertificateAuthorityDistinguishedName = [");
			stringBuilder.Append(this.CertificateAuthorityDistinguishedName);
			stringBuilder.Append("] ");
			
			stringBuilder.Append("CommonName = [");
			stringBuilder.Append(this.CommonName);
			stringBuilder.Append("] ");
			
			stringBuilder.Append("Serial = [");
			stringBuilder.Append(this.Serial);
			stringBuilder.Append("] ");
			
			stringBuilder.Append("ErrorMessage = [");
			stringBuilder.Append(this.ErrorMessage);
			stringBuilder.Append("] ");
			
			stringBuilder.Append("FailedToEstablishSmartCardContact = [");
			stringBuilder.Append(this.FailedToEstablishSmartCardContact);
			stringBuilder.Append("] ");
			
			return stringBuilder.ToString();
		}
	}
}
