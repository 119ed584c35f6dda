/*
 * Carries a single XML string, SdoXml, with a public setter. Unlike SignResult, it does not derive
 * from the shared result classes.
 */
using System;

namespace galneLin.SecurityServer.Web.Services.Model.BankID
{
	/// <summary>
	/// Summary description for CreateSdoResult.
	/// </summary>
	[Serializable]
	public class CreateSdoResult
	{
		private string _sdoXml;

		public string SdoXml
		{
			get
			{
				return _sdoXml;
			}
			set
			{
				_sdoXml = value;
			}
		}
	}
}
