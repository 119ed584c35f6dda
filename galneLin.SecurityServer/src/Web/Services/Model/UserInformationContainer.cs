/*
 * Base container for a user's first name, last name, social security number and username. Every
 * field is a plain string that starts as null. ToString prints all four in a fixed order and is
 * extended by AuthenticatedUser, which appends the security level.
 */
using System;
using Brevity;

namespace galneLin.SecurityServer.Web.Services.Model
{
	/// <summary>
	/// Summary description for UserInformationContainer.
	/// </summary>
	[Serializable]
	public abstract class UserInformationContainer
	{
		private string firstname;
		private string lastname;
		private string socialSecurityNumber;
		private string username;
		
		public string Firstname
		{
			get
			{
				return firstname;
			}
			set
			{
				firstname = value;
			}
		}
		
		public string Lastname
		{
			get
			{
				return lastname;
			}
			set
			{
				lastname = value;
			}
		}

		public string SocialSecurityNumber
		{
			get
			{
				return socialSecurityNumber;
			}
			set
			{
				socialSecurityNumber = value;
			}
		}
		
		public string Username
		{
			get
			{
				return username;
			}
			set
			{
				username = value;
			}
		}

		public UserInformationContainer()
		{
		}
		
		/// <summary>
		/// The labels always use the "AuthenticatedUser." prefix, whatever the runtime subclass is.
		/// Null fields appear as "[]", for example "AuthenticatedUser.Firstname = [] ".
		/// </summary>
		public override string ToString()
		{
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(4);

			stringBuilder.Append("AuthenticatedUser.Firstname = [");
			stringBuilder.Append(this.Firstname);
			stringBuilder.Append("] ");

			stringBuilder.Append("AuthenticatedUser.Lastname = [");
			stringBuilder.Append(this.Lastname);
			stringBuilder.Append("] ");

			// The social security number goes into the output unmasked, so any log that records
			// this string or PkiOperationResult.ToString contains it too.
			stringBuilder.Append("AuthenticatedUser.SocialSecurityNumber = [");
			stringBuilder.Append(this.SocialSecurityNumber);
			stringBuilder.Append("] ");

			stringBuilder.Append("AuthenticatedUser.Username = [");
			stringBuilder.Append(this.Username);
			stringBuilder.Append("] ");

			return stringBuilder.ToString();
		}
	}
}
