using ApeCommon.Permission;
using System.Collections.Generic;

namespace Soltavex.Ape
{
    /// <summary>
    /// Status flags and details for an adapter. WarningLicense and WarningScriptsNeverAllow have
    /// getters only, so they always read false here.
    /// </summary>
    public class AdapterStatus
    {
        public IEditPermissions Permission { get; set; }
        public bool SolverPaused { get; set; }
        public bool WarningLicense { get; }
        public bool WarningPlugins { get; set; }
        public bool WarningScripts { get; set; }
        public bool WarningScriptsNeverAllow { get; }
        public bool WarningInput { get; set; }
        public bool WarningWrongScale { get; set; }
        public string WarningInputMessage { get; set; }
        public List<string> MissingPlugins { get; set; }
    }
}
