/*
 * Builds a snapshot of a placed document object's state for display: its definition's edit
 * permissions, whether the solver is paused and whether it is wrongly scaled. When the
 * definition's element is a GHElement, it also records unverified scripts and missing plug-ins.
 */
using ApeCommon.Data;
using ApeCommon.Permission;
using Soltavex.Ape.Core.Elements.Hopper;
using System.Collections.Generic;
using System.Linq;

namespace Soltavex.Ape
{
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

        /// <summary>The edit permissions of a placed block's definition, its scale, unverified scripts and missing plug-ins.</summary>
        public AdapterStatus(ApeDocObject apeObject, bool solverPaused)
        {
            // Null when the object has no definition, so readers of Permission must allow for
            // null.
            Permission = apeObject.Definition?.EditPermissions;
            SolverPaused = solverPaused;
            WarningWrongScale = apeObject.WronglyScaled;
            // For any other element, WarningScripts and WarningPlugins stay false and
            // MissingPlugins stays null.
            if (apeObject.Definition?.ElementBase is GHElement element)
            {
                WarningScripts = element.UnverifiedScriptComponentsExist;
                WarningPlugins = element.HasMissingPlugins;
                // Gives one PluginName per missing plug-in item, in list order, with duplicates
                // kept.
                MissingPlugins = element.GHMissingPluginItems.Select(x => x.PluginName).ToList();
            }
        }
    }
}
