using System.Collections.Generic;
using COMIRILib;

namespace galneLin.SecurityServer.Providers.Buypass
{
    /// <summary>
    /// Client setups keyed by client version; Service keeps one in a static field, so it is
    /// shared by every Service instance and guarded by a lock.
    /// </summary>
    internal sealed class ClientSetupCollection
    {
        private readonly Dictionary<string, IRIClientSetup> setups = new Dictionary<string, IRIClientSetup>();

        /// <summary>
        /// The setup for the version, or null when none was added.
        /// </summary>
        public IRIClientSetup Get(string version)
        {
            lock (setups)
            {
                IRIClientSetup setup;
                return setups.TryGetValue(version ?? "", out setup) ? setup : null;
            }
        }

        /// <summary>
        /// Whether a setup was added for the version.
        /// </summary>
        public bool ContainsClientSetupForVersion(string version)
        {
            return Get(version) != null;
        }

        /// <summary>
        /// Adds or replaces the setup for the version.
        /// </summary>
        public void Add(string version, IRIClientSetup clientSetup)
        {
            lock (setups)
            {
                setups[version ?? ""] = clientSetup;
            }
        }
    }
}
