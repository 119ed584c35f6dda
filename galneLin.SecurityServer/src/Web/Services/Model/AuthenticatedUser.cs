/*
 * Adds a security level to the name and identity fields inherited from UserInformationContainer.
 * ToString emits the inherited fields first and then the level.
 */
using System;
using Brevity;
using galneLin.SecurityServer.Web.Common;

namespace galneLin.SecurityServer.Web.Services.Model
{
	/// <summary>
	/// Summary description for User.
	/// </summary>
	[Serializable]
	public class AuthenticatedUser : UserInformationContainer
	{
		private SecurityLevels securityLevel;
		
		public SecurityLevels SecurityLevel
		{
			get
			{
				return securityLevel;
			}
			set
			{
				securityLevel = value;
			}
		}
		
		public AuthenticatedUser() : base()
		{
		}

		public override string ToString()
		{
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(10);

			// The base text already ends with "] ", so the level label starts cleanly after it.
			stringBuilder.Append(base.ToString());
			
			stringBuilder.Append("AuthenticatedUser.SecurityLevel = [");
			stringBuilder.Append(this.securityLevel);
			stringBuilder.Append("] ");

			return stringBuilder.ToString();
		}
	}
}
