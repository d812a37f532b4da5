/*
 * Holds the hole and row settings shared between the dialog and ProfilePreviewGenerator, and
 * raises PropertyChanged with the changed property's name. The preview matches those names as
 * string literals, so renaming a property here breaks that match. The constructor writes the
 * backing fields directly, so building an instance raises no events. Setting a value afterwards
 * always notifies, even when the value is unchanged, except for HoleType.
 */
using ApeCommon.Elements.Features;
using System.ComponentModel;

namespace AdaptiveProfiles.Commands
{
    public class SharedFeatureParams : INotifyPropertyChanged
    {
        private HoleType holeType;
        public HoleType HoleType
        {
            get => holeType;
            set {
                var oldType = holeType;
                holeType = value;

                // Only a real change notifies. Setting ClearanceHole twice raises one event, so
                // ChangeHoleType does not rebuild holes for nothing.
                if(oldType != holeType)
                    OnPropertyChange(nameof(HoleType));
            }
        }

        /// <summary>
        /// The only constructor assigns every field, so these initial values are always
        /// overwritten.
        /// </summary>
        private double diameter = 10;
        public double Diameter
        {
            get => diameter;
            set
            {
                diameter = value;
                OnPropertyChange(nameof(Diameter));
            }
        }

        private double headDiameter = 20;
        public double HeadDiameter
        {
            get => headDiameter;
            set
            {
                headDiameter = value;
                OnPropertyChange(nameof(HeadDiameter));
            }
        }

        private double sinkAngle = 90;
        public double SinkAngle
        {
            get => sinkAngle;
            set
            {
                sinkAngle = value;
                OnPropertyChange(nameof(SinkAngle));
            }
        }

        private double boreDepth = 10;
        public double BoreDepth
        {
            get => boreDepth;
            set
            {
                boreDepth = value;
                OnPropertyChange(nameof(BoreDepth));
            }
        }

        private double depth = 80;
        public double Depth
        {
            get => depth;
            set
            {
                depth = value;
                OnPropertyChange(nameof(Depth));
            }
        }

        private double rowSpacing;      
        public double RowSpacing
        {
            get => rowSpacing;
            set
            {
                rowSpacing = value;
                OnPropertyChange(nameof(RowSpacing));
            }
        }

        private bool includeStart;
        public bool IncludeStart
        {
            get => includeStart;
            set
            {
                includeStart = value;
                OnPropertyChange(nameof(IncludeStart));
            }
        }

        private bool includeEnd;
        public bool IncludeEnd
        {
            get => includeEnd;
            set
            {
                includeEnd = value;
                OnPropertyChange(nameof(IncludeEnd));
            }
        }


        private bool throughAll;
        public bool ThroughAll
        {
            get => throughAll;
            set
            {
                throughAll = value;
                OnPropertyChange(nameof(ThroughAll));
            }
        }


        /// <summary>
        /// Assigns backing fields instead of properties, so no PropertyChanged fires before any
        /// handler is attached.
        /// </summary>
        public SharedFeatureParams(double diameter, double headDiameter,  double sinkAngle, double boreDepth, double depth, 
            double rowSpacing, bool throughAll, bool includeStart, bool includeEnd, HoleType holeType)
        {
            this.diameter = diameter;
            this.headDiameter = headDiameter;
            this.sinkAngle = sinkAngle;
            this.boreDepth = boreDepth;
            this.depth = depth;
            this.throughAll = throughAll;
            this.includeStart = includeStart;
            this.includeEnd = includeEnd;
            this.rowSpacing = rowSpacing;
            this.holeType = holeType;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChange(string propertyName)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot leave it null.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        

    }
}
