/*
 * Binds a plane UI adapter at a binder index, copies ControlBinder's expanded state and builds the
 * plane brick as its Eto control.
 */
using ApeCommon.Adapters;


using Grasshopper.Kernel;
using Soltavex.Ape.UI;
using Rhino.Geometry;
using System.Windows.Forms;

namespace Soltavex.Ape
{
    internal class BridgePlane : BridgeBase<Plane>
    {
        public BridgePlane(IUIAdapter elemadapter, int binderIndex)
        {
            Adapter = elemadapter;
            BinderIndex = binderIndex;
            IsExpanded = ControlBinder.Expanded;
            EtoControl = new EtoPlaneBrick(elemadapter, binderIndex);
        }
    }
}
