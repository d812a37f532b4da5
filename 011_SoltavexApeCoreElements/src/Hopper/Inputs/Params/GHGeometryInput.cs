/*
 * Shared base for inputs whose values are Rhino geometry objects, keeping an untransformed
 * snapshot beside the current, possibly transformed, ParamValue. AssignValue and GetInitialValue
 * fill the snapshot, ApplyTransform rebuilds ParamValue from duplicates of it, and serialization
 * carries it through save and load.
 */
using ApeCommon.Adapters;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Soltavex.Ape.Core.Elements.Hopper.Inputs.Params
{
    public abstract class GHGeometryInput<T> : GHGooInputBase<T>, IGeometryInput 
        where T : GeometryBase
    {
        /// <summary>
        /// Starting point for every ApplyTransform; null until a value is assigned, loaded from a
        /// stream or filled in by GetInitialValue.
        /// </summary>
        private List<T> UntransformedValue { get; set; }

        protected List<T> valueForBinder => this.GlobalParameter ? this.UntransformedValue : this.ParamValue;

        public GHGeometryInput(IGH_Param ighParam) : base(ighParam)
        {
        }

        protected GHGeometryInput(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // Entries are scanned instead of read by name because GetValue throws for a missing
            // name; with no such entry the snapshot stays null.
            var enumerator = info.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var entry = enumerator.Current;

                if (entry.Name == nameof(this.UntransformedValue))
                {
                    this.UntransformedValue = (List<T>)info.GetValue(entry.Name, typeof(List<T>));
                }
            }
        }

        object IGeometryInput.UntransformedValue
        {
            get => this.UntransformedValue;
            // A value that is not a List<T> sets the snapshot to null.
            set => this.UntransformedValue = value as List<T>;
        }

        public void ApplyTransform(Transform transform)
        {
            List<T> clone = new List<T>();

            if (this.UntransformedValue != null)
            {
                // Duplicate copies each geometry object, so UntransformedValue is left as it was.
                clone = this.UntransformedValue.Select(geo => (T)geo.Duplicate()).ToList(); // Deep copy, clone geometry list from UntransformedValue
            }
            else
            {
                // With no snapshot, the transform works directly on ParamValue's own list and
                // objects.
                clone = this.ParamValue;
            }

            for (var i = 0; i < clone.Count; i++)
            {
                var obj = clone[i];
                // Transform mutates each object in place; with a snapshot these are duplicates, so
                // each call starts from the untransformed geometry.
                obj.Transform(transform);
                clone[i] = obj;
            }

            // Calls the base AssignValue, not this class's override, so the snapshot is not
            // replaced by the transformed values and repeated transforms do not stack.
            base.AssignValue(clone);
        }

        protected override void AssignValue(object val)
        {
            base.AssignValue(val);

            // Create a copy of the transformed values
            this.UntransformedValue = this.ParamValue.Select(geo => geo).ToList();
        }

        protected override void GetInitialValue()
        {
            base.GetInitialValue();

            // Fills the snapshot only when none exists, so one restored from serialization is
            // kept.
            if (this.UntransformedValue == null)
            {
                // Create a copy of the transformed values
                this.UntransformedValue = this.ParamValue.Select(geo => geo).ToList();
            }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            info.AddValue(nameof(UntransformedValue), this.UntransformedValue);
        }
    }
}
