/*
 * Contract for handlers that take a ClientAppletRequest and return a string.
 */
using System.Resources;
using System.Web;
using System.Web.Util;
using System.Web.UI;
using System.Security.Cryptography.X509Certificates;

namespace galneLin.SecurityServer.Providers.BankID.Server.Handlers
{
    interface IHandler
    {
        string Handle( ClientAppletRequest request );
    }
}
