/*
 * Bridge that records the binder's expanded state and attaches a clearance-hole brick, built from
 * the element adapter and binder index, as its Eto control.
 */
using ApeCommon.Adapters;
using ApeCommon.Elements.Features;
using ApeCommon.Elements.Features.DrillRow;
using Eto.Drawing;
using Eto.Forms;


using Soltavex.Ape;
using Soltavex.Ape.UI;

namespace TestProfile.UI.Bridges
{
    internal class BridgeFeaturesClearanceHole :BridgeBase<ApeCommon.Elements.Features.ClearanceHole>
    {

        public BridgeFeaturesClearanceHole(IUIAdapter elemadapter, int binderIndex)
        {
            //Instantiate Variables:
            Adapter = elemadapter;
            // Adapter and BinderIndex are assigned before ControlBinder is read on the next line.
            BinderIndex = binderIndex;

            IsExpanded = ControlBinder.Expanded;

            
            //Controls
            try
            {
                // If building the brick throws, the empty catch discards the exception and
                // EtoControl is not assigned here.
                EtoFeatBrickClearanceHole f = new EtoFeatBrickClearanceHole(elemadapter, binderIndex);
                EtoControl = f;

            }
            catch
            {
            }

        }
    }
}
