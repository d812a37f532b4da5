/*
 * Bridge that records the binder's expanded state and attaches a countersunk-hole brick, built
 * from the element adapter and binder index, as its Eto control.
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
    internal class BridgeFeaturesCountersunkHole : BridgeBase<ApeCommon.Elements.Features.CountersunkHole>
    {
        public BridgeFeaturesCountersunkHole(IUIAdapter elemadapter, int binderIndex)
        {
            //Instantiate Variables:
            Adapter = elemadapter;
            // Adapter and BinderIndex are assigned before ControlBinder is read on the next line.
            BinderIndex = binderIndex;

            IsExpanded = ControlBinder.Expanded;

            try
            {

                // A throwing constructor is swallowed by the empty catch, leaving EtoControl
                // unassigned here.
                EtoFeatBrickCounterSunkHole f = new EtoFeatBrickCounterSunkHole(elemadapter, binderIndex);
                EtoControl = f;

            }
            catch
            {
            }

        }
    }
}
