/*
 * Bridge for a stepped hole that records the binder's expanded state and attaches a stepped-hole
 * brick, built from the element adapter and the binder index, as its Eto control. It also exposes
 * five properties, each raising PropertyChanged when its value changes.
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
    internal class BridgeFeaturesSteppedHole : BridgeBase<ApeCommon.Elements.Features.ClearanceHole>
    {

        /// <summary>
        /// Each property has a backing field that starts at false or 0.0 and raises PropertyChanged
        /// only when the new value differs; for example, setting Diameter to 6.0 twice in a row
        /// raises one event.
        /// </summary>
        private bool tempThroughAll;
        public bool ThroughAll
        {
            get => tempThroughAll;
            set
            {
                if (tempThroughAll != value)
                {
                    tempThroughAll = value;
                    OnPropertyChanged(nameof(ThroughAll));
                }
            }
        }

        private double tempDepth;
        public double Depth
        {
            get => tempDepth;
            set
            {
                if (tempDepth != value)
                {
                    tempDepth = value;
                    OnPropertyChanged(nameof(Depth));
                }
            }
        }

        private double tempDiameter;
        public double Diameter
        {
            get => tempDiameter;
            set
            {
                if (tempDiameter != value)
                {
                    tempDiameter = value;
                    OnPropertyChanged(nameof(Diameter));
                }
            }
        }


        /// <summary>
        /// HeadDiameter and BoreDepth follow the same guarded pattern as the properties above.
        /// </summary>
        private double tempHeadDiameter;
        public double HeadDiameter
        {
            get => tempHeadDiameter;
            set
            {
                if (tempHeadDiameter != value)
                {
                    tempHeadDiameter = value;
                    OnPropertyChanged(nameof(HeadDiameter));
                }
            }
        }


        private double tempBoreDepth;
        public double BoreDepth
        {
            get => tempBoreDepth;
            set
            {
                if (tempBoreDepth != value)
                {
                    tempBoreDepth = value;
                    OnPropertyChanged(nameof(BoreDepth));
                }
            }
        }


        public BridgeFeaturesSteppedHole(IUIAdapter elemadapter, int binderIndex)
        {
            //Instantiate Variables:
            Adapter = elemadapter;
            // Adapter and BinderIndex are assigned before ControlBinder is read on the next line.
            BinderIndex = binderIndex;

            // Copies the binder's expanded state once, at construction.
            IsExpanded = ControlBinder.Expanded;

            try
            {
                // If the brick constructor throws, the empty catch discards the exception and
                // EtoControl is not assigned here.
                EtoFeatBrickSteppedHole f = new EtoFeatBrickSteppedHole(elemadapter, binderIndex);
                EtoControl = f;

            }
            catch
            {
            }

        }

    }
}
