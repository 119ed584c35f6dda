namespace galneLin.SecurityServer.Providers.Buypass
{
    /// <summary>
    /// Outcomes of the Buypass client applet that the web screen reports as detailed result codes.
    /// </summary>
    public enum ClientResult
    {
        /// <summary>
        /// The applet sent the browser to the failed url (bp=0).
        /// </summary>
        FailedToEstablishSmartCardContact = 1
    }
}
