namespace galneLin.SecurityServer.Web.Common
{
    public enum PkiProvider 
    { 
        /// <summary>
        /// Undefined is 0, so a default or unset PkiProvider reads as Undefined.
        /// </summary>
        Undefined = 0, 
        BankID = 1, 
        Buypass = 2,
        /// <summary>
        /// Dummy stands apart at 99, away from the provider values 1 and 2.
        /// </summary>
        Dummy = 99
    }

    public enum SecurityLevels
    {
        /// <summary>
        /// Undefined is 0, so a default value is Undefined, not PersonStandard.
        /// </summary>
        Undefined = 0, 
        /// <summary>
        /// Normal sikkerthet (Endrlig prfing)
        /// </summary>
        PersonStandard = 1, 
        /// <summary>
        /// Hy sikkerthet (For  kunne starte eiendomsoverfring i Digital innsendelse)
        /// </summary>
        PersonHoy = 2, 
        /// <summary>
        /// Virksomhetssertifikat 
        /// </summary>
        Virksomhet = 3 
    }
}
