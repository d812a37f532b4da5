/*
 * Binds a SteppedHole to its controls field by field. Each setter stores the new number or flag,
 * marks the binder dirty and records the property name in updatedProperties. UpdateValue then
 * copies only the recorded fields onto the held SteppedHole and resets both the flag and the
 * record.
 */
using ApeCommon.Adapters;
using ApeCommon.Elements.Features;
using ApeCommon.MetaData;
using System;
using System.Linq;

namespace ApeCommon.Adapters
{
    public class SteppedHoleBinder : HoleBinder<SteppedHole>
    {
        private double diameter;
        private double headDiameter;
        private double boreDepth;
        private double depth;
        private bool throughAll;

        /// <summary>
        /// Every setter records its name even when the value is unchanged, so assigning 5 to a
        /// diameter of 5 still leads to a write.
        /// </summary>
        public double Diameter
        {
            get => diameter;
            set
            {
                diameter = value;

                NeedsUpdate = true;
                updatedProperties.Add("Diameter");
            }
        }

        public double HeadDiameter
        {
            get => headDiameter;
            set
            {
                headDiameter = value;
                NeedsUpdate = true;
                updatedProperties.Add("HeadDiameter");
            }
        }

        public double BoreDepth
        {
            get => boreDepth;
            set
            {
                boreDepth = value;
                NeedsUpdate = true;
                updatedProperties.Add("BoreDepth");
            }
        }

        public double Depth
        {
            get => depth;
            set
            {
                depth = value;
                NeedsUpdate = true;
                updatedProperties.Add("Depth");
            }
        }

        public bool ThroughAll
        {
            get => throughAll;
            set
            {
                throughAll = value;
                NeedsUpdate = true;
                updatedProperties.Add("ThroughAll");
            }
        }

        public SteppedHoleBinder(string name, string controlGroup, SteppedHole value, int displayOrder, ControlType controlType, object concerningObject, bool isParent, System.Reflection.PropertyInfo pInfo, IUIAdapter owner) : base(name, controlGroup, value, displayOrder, controlType, concerningObject, isParent, pInfo, owner)
        {
        }

        /// <summary>
        /// Does not call base.UpdateValue or PropertyInfo.SetValue; it changes the held SteppedHole
        /// in place, so anything holding that object sees the new fields. Example: after Diameter =
        /// 8 and Depth = 20, only value.Diameter and value.Depth are set, and HeadDiameter,
        /// BoreDepth and ThroughAll keep their old values.
        /// </summary>
        public override void UpdateValue()
        {
            if (NeedsUpdate)
            {
                if (updatedProperties.Contains("Diameter"))
                {
                    value.Diameter = diameter;
                }
                if (updatedProperties.Contains("Depth"))
                {
                    value.Depth = depth;
                }
                if (updatedProperties.Contains("HeadDiameter"))
                {
                    value.HeadDiameter = headDiameter;
                }
                if (updatedProperties.Contains("BoreDepth"))
                {
                    value.BoreDepth = BoreDepth;
                }
                if (updatedProperties.Contains("ThroughAll"))
                {
                    value.ThroughAll = throughAll;
                }


                // Clearing the record resets the batch, so the next UpdateValue writes only fields
                // set after this one.
                base.NeedsUpdate = false;

                updatedProperties.Clear();
            }
        }
    }
}
