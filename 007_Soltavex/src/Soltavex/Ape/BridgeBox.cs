/*
 * Binds a box UI adapter at a binder index, takes the expanded state from ControlBinder and builds
 * the matching box brick as its Eto control.
 */
using ApeCommon.Adapters;
using Grasshopper.Kernel;
using Soltavex.Ape.Core;
using Soltavex.Ape.UI;
using Rhino.Geometry;
using System.Windows.Forms;


namespace Soltavex.Ape
{
    internal class BridgeBox : BridgeBase<Box>
    {
        public BridgeBox(IUIAdapter elemadapter, int binderIndex)
        {
            Adapter = elemadapter;
            BinderIndex = binderIndex;
            IsExpanded = ControlBinder.Expanded;
            EtoControl = new EtoBoxBrick(elemadapter, binderIndex);
        }
    }
}
