/*
 * A PKI operation result that also carries the SDO XML produced by signing. The setter is
 * internal, so only code in the same assembly can assign it.
 */
using System;
using Brevity;

namespace galneLin.SecurityServer.Web.Services.Model
{
	/// <summary>
	/// Summary description for SignResult.
	/// </summary>
	[Serializable]
	public sealed class SignResult : PkiOperationResult
	{
	    private string sdoXml;
		public string SdoXml {
			get {
				return sdoXml;
			}
			internal set {
				sdoXml = value;
			}
		}
	}
}
