/*
 * Bridges a Rectangle3d value to the UI: it keeps the adapter and binder index, copies the
 * expanded state from ControlBinder, and creates a rectangle brick from that same adapter and
 * index.
 */
using ApeCommon.Adapters;
using Grasshopper;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Soltavex.Ape.UI;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using System.Windows.Forms;



namespace Soltavex.Ape
{
    internal class BridgeRectangle : BridgeBase<Rectangle3d>
    {
        public BridgeRectangle(IUIAdapter elemadapter, int binderIndex)
        {
            Adapter = elemadapter;
            BinderIndex = binderIndex;
            IsExpanded = ControlBinder.Expanded;
            EtoControl = new EtoRectangleBrick(elemadapter, binderIndex);
        }
    }
}
