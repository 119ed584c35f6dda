using System.Globalization;

namespace galneLin.SecurityServer.Providers.Buypass
{
    /// <summary>
    /// Codes of the timing lines logged around Buypass server calls.
    /// </summary>
    public static class PerformanceCodes
    {
        /// <summary>openInetSession succeeded.</summary>
        public const string PERFORMANCECODE_PROCESSTIME_BUYPASSIPS_OPENINETSESSION_SUCCESS = "BUYPASSIPS_OPENINETSESSION_SUCCESS";
        /// <summary>openInetSession failed.</summary>
        public const string PERFORMANCECODE_PROCESSTIME_BUYPASSIPS_OPENINETSESSION_FAIL = "BUYPASSIPS_OPENINETSESSION_FAIL";
        /// <summary>getClientSetup succeeded.</summary>
        public const string PERFORMANCECODE_PROCESSTIME_BUYPASSIPS_GETCLIENTSETUP_SUCCESS = "BUYPASSIPS_GETCLIENTSETUP_SUCCESS";
        /// <summary>getClientSetup failed.</summary>
        public const string PERFORMANCECODE_PROCESSTIME_BUYPASSIPS_GETCLIENTSETUP_FAIL = "BUYPASSIPS_GETCLIENTSETUP_FAIL";
        /// <summary>secureIdentify succeeded.</summary>
        public const string PERFORMANCECODE_PROCESSTIME_BUYPASSIPS_AUTHENTICATE_SUCCESS = "BUYPASSIPS_AUTHENTICATE_SUCCESS";
        /// <summary>secureIdentify failed.</summary>
        public const string PERFORMANCECODE_PROCESSTIME_BUYPASSIPS_AUTHENTICATE_FAIL = "BUYPASSIPS_AUTHENTICATE_FAIL";

        /// <summary>
        /// The log line for a code and its elapsed time, e.g. "PROCESSTIME BUYPASSIPS_AUTHENTICATE_SUCCESS 12.5 ms".
        /// </summary>
        public static string GetPerformanceCodeWithElapsedTime(string performanceCode, double elapsedMilliseconds)
        {
            return string.Format(CultureInfo.InvariantCulture, "PROCESSTIME {0} {1:0.#} ms", performanceCode, elapsedMilliseconds);
        }
    }
}
