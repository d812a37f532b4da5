/*
 * Stages edits to a drill set's hole parameters and applies them to value.Hole by property name.
 * Each setter stores the value, sets NeedsUpdate and records its name in updatedProperties.
 * UpdateValue writes every recorded property through reflection, so whether a staged value lands
 * depends on the hole's runtime type having a property of that name; then the flag and list are
 * cleared. The staging fields start at zero or false and are never loaded from the hole.
 */
using ApeCommon.Elements.Features;
using DrillRow = ApeCommon.Elements.Features.DrillRow;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ApeCommon.Adapters
{
    public class DrillSetBinder : ControlBinder<DrillRow.DrillSet>
    {
        double diameter;
        double headDiameter;
        double sinkAngle;
        double depth;
        double boreDepth;
        bool throughAll;

        public double Diameter
        {
            get
            {
                return diameter;
            }
            set
            {
                diameter = value;
                NeedsUpdate = true;
                updatedProperties.Add(nameof(Diameter));
            }
        }
        public double HeadDiameter
        {
            get
            {
                return headDiameter;
            }
            set
            {
                headDiameter = value;
                NeedsUpdate = true;
                updatedProperties.Add(nameof(HeadDiameter));
            }
        }
        public double SinkAngle
        {
            get
            {
                return sinkAngle;
            }
            set
            {
                sinkAngle = value;
                NeedsUpdate = true;
                updatedProperties.Add(nameof(SinkAngle));
            }
        }
        public double Depth
        {
            get
            {
                return depth;
            }
            set
            {
                depth = value;
                NeedsUpdate = true;
                updatedProperties.Add(nameof(Depth));
            }
        }
        public double BoreDepth
        {
            get
            {
                return boreDepth;
            }
            set
            {
                boreDepth = value;
                NeedsUpdate = true;
                updatedProperties.Add(nameof(BoreDepth));
            }
        }
        public bool ThroughAll
        {
            get
            {
                return throughAll;
            }
            set
            {
                throughAll = value;
                NeedsUpdate = true;
                updatedProperties.Add(nameof(ThroughAll));
            }
        }
        /// <summary>
        /// Field initializers run before the constructor body, so the list exists before any setter
        /// can be called.
        /// </summary>
        protected List<string> updatedProperties = new List<string>();

        public DrillSetBinder(string name, string controlGroup, DrillRow.DrillSet value, int displayOrder, ControlType controlType, object concerningObject, bool isParent, PropertyInfo pInfo, IUIAdapter owner)
            : base(name, controlGroup, value, displayOrder, controlType, concerningObject, isParent, pInfo, owner)
        {
        }
        public override void UpdateValue()
        {
            if (NeedsUpdate)
            {
                // Each write is looked up by name, so one binder serves any hole type; a staged
                // value is applied only if that name was recorded since the last update.
                if (updatedProperties.Contains(nameof(Diameter)))
                {
                    UpdateProperty(value.Hole, nameof(Diameter), Diameter);
                }
                if (updatedProperties.Contains(nameof(Depth)))
                {
                    UpdateProperty(value.Hole, nameof(Depth), Depth);
                }
                if (updatedProperties.Contains(nameof(HeadDiameter)))
                {
                    UpdateProperty(value.Hole, nameof(HeadDiameter), HeadDiameter);
                }
                if (updatedProperties.Contains(nameof(SinkAngle)))
                {
                    UpdateProperty(value.Hole, nameof(SinkAngle), SinkAngle);
                }
                if (updatedProperties.Contains(nameof(BoreDepth)))
                {
                    UpdateProperty(value.Hole, nameof(BoreDepth), BoreDepth);
                }
                if (updatedProperties.Contains(nameof(ThroughAll)))
                {
                    UpdateProperty(value.Hole, nameof(ThroughAll), ThroughAll);
                }

                // Reached only if every write succeeds; the staged names are then discarded, so
                // the next update writes nothing unless a setter runs again.
                NeedsUpdate = false;
                updatedProperties.Clear();
            }
        }

        /// <summary>
        /// Looks up the named property on obj and sets it; if no property of that name exists the
        /// value is dropped silently.
        /// </summary>
        private void UpdateProperty(object obj, string propertyName, object value)
        {
            // GetType uses the runtime type, so properties declared only on a subclass of the hole
            // are found too.
            PropertyInfo pInfo = obj.GetType().GetProperty(propertyName);
            if (pInfo != null)
            {
                pInfo.SetValue(obj, value, null);
            }
        }
    }
}
