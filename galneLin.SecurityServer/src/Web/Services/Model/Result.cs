/*
 * Root of the result hierarchy. It records when the result was returned and keeps a string-keyed
 * bag of extra string parameters. Parameters are written once with SetParameter and read back
 * through GetParameter or ContainsParameter. ToString prints only the timestamp.
 */
using System;
using Brevity;
using System.Collections;

namespace galneLin.SecurityServer.Web.Services.Model
{
	/// <summary>
	/// Summary description for Result.
	/// </summary>
	[Serializable]
	public abstract class Result : IResult
	{
		private DateTime resultReturnedOn;
		/// <summary>
		/// Readonly, so the bag is created once per instance and never replaced. Its entries can
		/// still change.
		/// </summary>
		private readonly Hashtable hashtable;

		public DateTime ResultReturnedOn
		{
			get
			{
				return resultReturnedOn;
			}
			set
			{
				resultReturnedOn = value;
			}
		}

		public Result()
		{
			hashtable = new Hashtable();
		}
		
		public void SetParameter(string parameterName, string parameterValue)
		{
			// Hashtable.Add throws ArgumentException if the name is already present and
			// ArgumentNullException for a null name, so each parameter can be set only once.
			hashtable.Add(parameterName, parameterValue);
		}
		
		public string GetParameter(string parameterName)
		{
			string parameterValueToReturn = null;
			// A missing name returns null from the indexer. A null parameterName makes it throw
			// ArgumentNullException.
			object value = hashtable[parameterName];
			if (value is String)
			{
				parameterValueToReturn = (string) value;
			}

			return parameterValueToReturn;
		}
		
		public bool ContainsParameter(string parameterName)
		{
			// A name stored with a null value also reads back as null, so it reports false here
			// even though the key exists.
			return GetParameter(parameterName) != null;
		}
		
		public override string ToString()
		{
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(2);

			stringBuilder.Append("Result.ResultReturnedOn = [");
			// An unset timestamp is DateTime.MinValue, which is formatted using the current
			// culture.
			stringBuilder.Append(this.ResultReturnedOn);
			stringBuilder.Append("] ");

			return stringBuilder.ToString();
		}
	}
}
