/*
 * Declares two internal enums. Actions has Undefined as its default value 0. CertificateInfo has
 * nineteen members with implicit values 0 to 18 in declaration order, so reordering them changes
 * every underlying integer.
 */
using System.Resources;
using System.Web;
using System.Web.UI;
using System.Runtime.Remoting.Lifetime;

using log4net;

namespace galneLin.SecurityServer.Providers.BankID.Common
{
    #region Enums

    enum Actions
    {
        Undefined,

        Authenticate,
        Sign
    };

    enum CertificateInfo
    {
        BID_ISSUERNAME,
        BID_SUBJECTNAME,
        BID_VALIDFROMDATE,
        BID_VALIDTODATE,
        BID_VERSIONNUMBER,
        BID_SERIALNUMBER,
        BID_KEYALGORITHM,
        BID_KEYSIZE,
        BID_UNIQUEID,
        BID_ORIGINATOR,
        BID_BANKNAME,
        BID_DATEOFBIRTH,
        BID_POLICYOID,
        BID_COMMONNAME,
        BID_SIGNINGCERTIFICATE,
        BID_KEYUSAGE,
        BID_EMAILADDRESS,
        BID_SIGNINGTIME,
        BID_SIGNINGTIMELONGSTRING
    }
    #endregion
}
