/*
 * Adapter and binder index are assigned first, then the expanded flag is read from ControlBinder
 * and the Brep brick is built from the same adapter and index.
 */
using ApeCommon.Adapters;
using ApeCommon.Data;
using Grasshopper.Kernel;
using Soltavex.Ape.Core;
using Soltavex.Ape.UI;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using System.Windows.Forms;

namespace Soltavex.Ape
{
    internal class BridgeBrep : BridgeBase<Brep>
    {
        public BridgeBrep(IUIAdapter elemadapter, int binderIndex)
        {
            Adapter = elemadapter;
            BinderIndex = binderIndex;
            IsExpanded = ControlBinder.Expanded;
            EtoControl = new EtoBrepBrick(elemadapter, binderIndex);
        }
    }
}
