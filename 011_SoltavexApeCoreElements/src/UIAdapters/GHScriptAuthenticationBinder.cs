/*
 * Presents a checkbox asking the user to authenticate script components; when an update runs, it
 * marks the bound GHElement's scripts as trusted.
 */
using ApeCommon.Adapters;
using Soltavex.Ape.Core.Elements.Hopper;
using System.Reflection;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Security.Policy;

namespace Soltavex.Ape.Core.Elements.UIAdapters
{
    public class GHScriptAuthenticationBinder : ControlBinder<bool>
    {
        public string Message { get; set; }

        public GHScriptAuthenticationBinder(string name, string controlGroup, string message, bool value, int displayOrder, ControlType controlType, object concerningObject, PropertyInfo pInfo, IUIAdapter owner) : base(name, controlGroup, value, displayOrder, controlType, concerningObject, false, pInfo, owner)
        {
            Message = message;
        }

        public override void UpdateValue()
        {
            // Trusts the scripts whenever an update runs, without reading the checkbox value or
            // NeedsUpdate; any other concerning object is ignored.
            if(ConcerningObject is GHElement ghElement)
            {
                ghElement.TrustScriptComponents();
            }

        }
    }
}
