/*
 * Holds the outcome of an authentication. It extends the shared PKI result fields with one
 * provider-specific payload, either a BankID client result or a Buypass result. ToString starts
 * with the base class text and then appends at most one of the two payloads.
 */
using System;
using Brevity;
using galneLin.SecurityServer.Web.Services.Model.BankID;
using galneLin.SecurityServer.Web.Services.Model.Buypass;

namespace galneLin.SecurityServer.Web.Services.Model
{
	/// <summary>
	/// Summary description for AuthenticateResult.
	/// </summary>
	[Serializable]
	public class AuthenticateResult : PkiOperationResult
	{
		/// <summary>
		/// Null until a caller assigns it. Nothing here stops both payload fields being set at
		/// once.
		/// </summary>
		private AuthenticateClientResult _bankIDAuthenticateClientResult;
		private Buypass.AuthenticateResult _buypassAuthenticateResult;
	
		public AuthenticateClientResult BankIDAuthenticateClientResult
		{
			get
			{
				return _bankIDAuthenticateClientResult;
			}
			set
			{
				_bankIDAuthenticateClientResult = value;
			}
		}
		
		public Buypass.AuthenticateResult BuypassAuthenticateClientResult
		{
			get
			{
				return _buypassAuthenticateResult;
			}
			set
			{
				_buypassAuthenticateResult = value;
			}
		}

		public AuthenticateResult()
		{
		}
		
		public override string ToString()
		{
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(2);
			
			stringBuilder.Append(base.ToString());

			// Buypass is checked first, so when both payloads are set only the Buypass text
			// appears. The BankID payload has no ToString override, so when it is printed
			// Object.ToString gives its type name rather than its field values.
			if (this.BuypassAuthenticateClientResult != null)
			{
				stringBuilder.Append(this.BuypassAuthenticateClientResult.ToString());
			}
			else if (this.BankIDAuthenticateClientResult != null)
			{
				stringBuilder.Append(this.BankIDAuthenticateClientResult.ToString());
			}
			
			return stringBuilder.ToString();
		}
	}
}
