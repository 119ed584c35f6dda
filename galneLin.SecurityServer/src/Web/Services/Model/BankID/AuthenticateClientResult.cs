/*
 * Carries the details returned by a BankID client authentication as a flat set of string
 * properties. Every value, including dates, sizes and numbers, is stored as text exactly as
 * assigned, with no parsing or checks. Each property starts as null. The class has no ToString
 * override, so the containing AuthenticateResult prints only its type name.
 */
using System;

namespace galneLin.SecurityServer.Web.Services.Model.BankID
{
	/// <summary>
	/// Summary description for AuthenticateClientResult.
	/// </summary>
	[Serializable]
	public sealed class AuthenticateClientResult {
		/// <summary>
		/// Holds a status string. Its values are not interpreted anywhere in this class.
		/// </summary>
		private string _result;
		private string _issuerName;
		private string _subjectName;
		/// <summary>
		/// The validity dates are strings, so any comparison with the current time needs the caller
		/// to parse them first.
		/// </summary>
		private string _validFromDate;
		private string _validToDate;
		private string _versionNumber;
		private string _serialNumber;
		private string _keyAlgorithm;
		/// <summary>
		/// Key size is kept as text, not as a number, so arithmetic on it needs a conversion.
		/// </summary>
		private string _keySize;
		private string _uniqueId;
		private string _originator;
		private string _bankName;
		private string _dateOfBirth;
		private string _policyOid;
		private string _commonName;
		/// <summary>
		/// Stores the signing certificate in whatever text encoding the caller supplies. This class
		/// does no decoding.
		/// </summary>
		private string _signingCertificate;
		private string _keyUsage;
		private string _emailAddress;
		private string _signingTime;
		/// <summary>
		/// This is separate from UserInformationContainer.SocialSecurityNumber. Nothing shown here
		/// copies a value between the two.
		/// </summary>
		private string _socialSecurityNumber;
		/// <summary>
		/// Account and organisation numbers are plain strings, so leading zeros survive as given.
		/// </summary>
		private string _accountNumber;
		private string _organisationNumber;
		
		public string Result
		{
			get
			{
				return _result;
			}
			set
			{
				_result = value;
			}
		}
		
		public string IssuerName
		{
			get
			{
				return _issuerName;
			}
			set
			{
				_issuerName = value;
			}
		}
		
		public string SubjectName
		{
			get
			{
				return _subjectName;
			}
			set
			{
				_subjectName = value;
			}
		}
		
		public string ValidFromDate
		{
			get
			{
				return _validFromDate;
			}
			set
			{
				_validFromDate = value;
			}
		}
		
		public string ValidToDate
		{
			get
			{
				return _validToDate;
			}
			set
			{
				_validToDate = value;
			}
		}
		
		public string VersionNumber
		{
			get
			{
				return _versionNumber;
			}
			set
			{
				_versionNumber = value;
			}
		}
		
		public string SerialNumber
		{
			get
			{
				return _serialNumber;
			}
			set
			{
				_serialNumber = value;
			}
		}
		
		public string KeyAlgorithm
		{
			get
			{
				return _keyAlgorithm;
			}
			set
			{
				_keyAlgorithm = value;
			}
		}
		
		public string KeySize
		{
			get
			{
				return _keySize;
			}
			set
			{
				_keySize = value;
			}
		}
		
		public string UniqueId
		{
			get
			{
				return _uniqueId;
			}
			set
			{
				_uniqueId = value;
			}
		}
		
		public string Originator
		{
			get
			{
				return _originator;
			}
			set
			{
				_originator = value;
			}
		}
		
		public string BankName
		{
			get
			{
				return _bankName;
			}
			set
			{
				_bankName = value;
			}
		}
		
		public string DateOfBirth
		{
			get
			{
				return _dateOfBirth;
			}
			set
			{
				_dateOfBirth = value;
			}
		}
		
		public string PolicyOid
		{
			get
			{
				return _policyOid;
			}
			set
			{
				_policyOid = value;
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
		
		public string SigningCertificate
		{
			get
			{
				return _signingCertificate;
			}
			set
			{
				_signingCertificate = value;
			}
		}
		
		public string KeyUsage
		{
			get
			{
				return _keyUsage;
			}
			set
			{
				_keyUsage = value;
			}
		}
		
		public string EmailAddress
		{
			get
			{
				return _emailAddress;
			}
			set
			{
				_emailAddress = value;
			}
		}
		
		public string SigningTime
		{
			get
			{
				return _signingTime;
			}
			set
			{
				_signingTime = value;
			}
		}
		
		public string SocialSecurityNumber
		{
			get
			{
				return _socialSecurityNumber;
			}
			set
			{
				_socialSecurityNumber = value;
			}
		}
		
		public string AccountNumber
		{
			get
			{
				return _accountNumber;
			}
			set
			{
				_accountNumber = value;
			}
		}
	
		public string OrganisationNumber
		{
			get
			{
				return _organisationNumber;
			}
			set
			{
				_organisationNumber = value;
			}
		}
	}
}
