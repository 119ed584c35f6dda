/*
 * Lists the operations a client request can map to. Undefined is 0, the four primary operations
 * take 1 to 4 in order, and HandleError is explicitly -1.
 */
using System.Resources;
using System.Web;
using System.Web.UI;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

using galneLin.SecurityServer.Providers.BankID.Common;

namespace galneLin.SecurityServer.Providers.BankID.Server
{
    enum ClientOperations
    {
        Undefined,
        
        // Primary operations
        InitializeAuthentication,
        VerifyAuthentication,
        InitializeSign,
        VerifySignature,

        // Error operation
        HandleError = -1
    }
}
