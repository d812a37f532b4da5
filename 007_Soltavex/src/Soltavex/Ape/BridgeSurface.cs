/*
 * Handles surfaces as Brep values, keeping the adapter and binder index, copying ControlBinder's
 * expanded state and building the surface brick.
 */
using ApeCommon.Adapters;
using Grasshopper.Kernel;
using Soltavex.Ape.UI;
using Rhino.Geometry;
using System.Windows.Forms;

namespace Soltavex.Ape
{
    internal class BridgeSurface : BridgeBase<Brep>
    {
        public BridgeSurface(IUIAdapter elemadapter, int binderIndex)
        {
            Adapter = elemadapter;
            BinderIndex = binderIndex;
            IsExpanded = ControlBinder.Expanded;
            EtoControl = new EtoSurfaceBrick(elemadapter, binderIndex);
        }
    }
}
