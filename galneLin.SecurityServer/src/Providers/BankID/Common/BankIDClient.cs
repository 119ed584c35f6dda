/*
 * String codes for the client type and client actions, grouped in two internal static classes.
 */
namespace galneLin.SecurityServer.Providers.BankID.Common
{
    static class ClientTypes
    {
        public const string NETCENTRIC = "NC";
    }
    static class ClientActions
    {
        public const string AUTHENTICATE = "auth";
        public const string SIGN = "sign";
    }
}
