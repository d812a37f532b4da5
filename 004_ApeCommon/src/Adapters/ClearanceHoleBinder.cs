/*
 * Binders for two hole types that stage edits in private fields and push them to the wrapped hole
 * later. Each property setter stores the new value, sets NeedsUpdate and records the property name
 * in the inherited updatedProperties list. UpdateValue writes back only the recorded properties,
 * then clears the flag and the list, so an unchanged property never overwrites the hole. The
 * staging fields start at zero or false and are never read from the hole, so a getter returns only
 * what has been staged.
 */
using ApeCommon.Elements.Features;
using System;
using System.Linq;
using System.Reflection;

namespace ApeCommon.Adapters
{
    public class ClearanceHoleBinder : HoleBinder<ClearanceHole>
    {
        double diameter;
        double depth;
        bool throughAll;

        public ClearanceHoleBinder(string name, string controlGroup, ClearanceHole value, int displayOrder, ControlType controlType, object concerningObject, bool isParent, PropertyInfo pInfo, IUIAdapter owner) : base(name, controlGroup, value, displayOrder, controlType, concerningObject, isParent, pInfo, owner)
        {

        }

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
                // Setting the same property twice adds its name twice; Contains still matches
                // once, so the hole gets the latest value a single time.
                updatedProperties.Add(nameof(Diameter));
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
        /// Replaces HoleBinder's version entirely, so it resets NeedsUpdate itself rather than
        /// through the base.
        /// </summary>
        public override void UpdateValue()
        {
            if (NeedsUpdate)
            {
                try
                {
                    // Example: after Diameter = 5 and ThroughAll = true, only value.Diameter and
                    // value.ThroughAll are written; Depth on the hole keeps its value.
                    if (updatedProperties.Contains(nameof(Diameter)))
                    {
                        value.Diameter = diameter;
                    }
                    if (updatedProperties.Contains(nameof(Depth)))
                    {
                        value.Depth = depth;
                    }
                    if (updatedProperties.Contains(nameof(ThroughAll)))
                    {
                        value.ThroughAll = throughAll;
                    }
                }
                catch
                {
                    
                }
                finally
                {
                    // Runs whether the writes succeed or throw; any exception from the hole's
                    // setters is swallowed, and the staged changes are discarded either way.
                    NeedsUpdate = false;
                    updatedProperties.Clear();
                }
            }
        }       
    }

    /// <summary>
    /// Same staging pattern with two extra countersink parameters, but UpdateValue has no try
    /// block, so the reset at the end runs only if every write succeeds.
    /// </summary>
    public class CountersunkHoleBinder : HoleBinder<CountersunkHole>
    {
        double diameter;
        double headDiameter;
        double sinkAngle;
        double depth;
        bool throughAll;

        public CountersunkHoleBinder(string name, string controlGroup, CountersunkHole value, int displayOrder, ControlType controlType, object concerningObject, bool isParent, PropertyInfo pInfo, IUIAdapter owner) : base(name, controlGroup, value, displayOrder, controlType, concerningObject, isParent, pInfo, owner)
        {
        }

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
        public override void UpdateValue()
        {
            if (NeedsUpdate)
            {
                // Writes go in a fixed order, diameter, depth, head diameter, sink angle,
                // through-all, whatever order the setters were called in.
                if (updatedProperties.Contains(nameof(Diameter)))
                {
                    value.Diameter = diameter;
                }
                if (updatedProperties.Contains(nameof(Depth)))
                {
                    value.Depth = depth;
                }
                if (updatedProperties.Contains(nameof(HeadDiameter)))
                {
                    value.HeadDiameter = headDiameter;
                }
                if (updatedProperties.Contains(nameof(SinkAngle)))
                {
                    value.SinkAngle = SinkAngle;
                }
                if (updatedProperties.Contains(nameof(ThroughAll)))
                {
                    value.ThroughAll = throughAll;
                }
                NeedsUpdate = false;
                updatedProperties.Clear();
            }
        }
    }
}
