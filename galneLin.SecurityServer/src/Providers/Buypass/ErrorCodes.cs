namespace galneLin.SecurityServer.Providers.Buypass
{
    /// <summary>
    /// Main error codes of <see cref="BuypassException" />.
    /// </summary>
    public static class ErrorCodes
    {
        /// <summary>
        /// General Buypass error.
        /// </summary>
        public const string ERRORCODE1_D100 = "D100";

        /// <summary>
        /// Buypass server refused or failed a call.
        /// </summary>
        public const string ERRORCODE1_D140 = "D140";

        /// <summary>
        /// A Buypass client object could not be created or rebuilt.
        /// </summary>
        public const string ERRORCODE1_D150 = "D150";
    }
}
