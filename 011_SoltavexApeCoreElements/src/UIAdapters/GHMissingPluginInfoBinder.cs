/*
 * Shows one missing Grasshopper plugin as a read-only warning and stores its name, assembly and
 * version for display.
 */
using ApeCommon.Adapters;
using System.Reflection;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Security.Policy;

namespace Soltavex.Ape.Core.Elements.UIAdapters
{
    public class GHMissingPluginInfoBinder : ControlBinder<string>
    {
        public string MissingPluginName { get; private set; }
        public string MissingPluginAssembly { get; private set; }
        public string MissingPluginVersion { get; private set; }

        /// <summary>
        /// The bound value is the assembly name, or the plugin name when the assembly is null. The
        /// binder is never a parent, so it cannot make NeedsRegeneration return true.
        /// </summary>
        public GHMissingPluginInfoBinder(string name, string missingPluginName, string missingPluginAssembly, string missingPluginVersion, string controlGroup, int displayOrder, ControlType controlType, object concerningObject, PropertyInfo pInfo, IUIAdapter owner) : base(name, controlGroup, missingPluginAssembly ?? missingPluginName, displayOrder, controlType, concerningObject, false, pInfo, owner)
        {
            Name = name;
            ControlGroup = controlGroup;
            DisplayOrder = displayOrder;
            ControlType = controlType;
            ConcerningObject = concerningObject;
            PropertyInfo = pInfo;
            MissingPluginName = missingPluginName;
            MissingPluginAssembly = missingPluginAssembly;
            MissingPluginVersion = missingPluginVersion;
        }

        /// <summary>
        /// Nothing is written back, since this binder only reports a warning.
        /// </summary>
        public override void UpdateValue()
        {

        }
    }
}
