/*
 * Shared base for inputs whose values are geometry structs such as lines, planes and rectangles,
 * keeping an untransformed snapshot beside ParamValue. Because T is a value type, copying the list
 * copies each element, so the snapshot holds its own values. ApplyTransform rebuilds ParamValue
 * from the snapshot through the subclass's GetTransformObject.
 */
using ApeCommon.Adapters;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Soltavex.Ape.Core.Elements.Hopper.Inputs.Params
{
    [Serializable]
    public abstract class GHSimpleGeometryInput<T> : GHGooInputBase<T>, IGeometryInput 
        where T : struct, IEpsilonComparable<T>
    {
        /// <summary>
        /// Starting point for every ApplyTransform; null until a value is assigned, loaded or
        /// filled in by GetInitialValue.
        /// </summary>
        private List<T> UntransformedValue { get; set; }

        public GHSimpleGeometryInput(IGH_Param ighParam) : base(ighParam)
        {
            // Marks each input of this kind as a Parameter input.
            this.InputType = GHInputDataType.Parameter;
        }

        protected GHSimpleGeometryInput(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // Entries are scanned instead of read by name because GetValue throws for a missing
            // name; with no entry the snapshot stays null.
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

        /// <summary>
        /// Must return the transformed value, since ApplyTransform stores whatever it returns in
        /// place of the element.
        /// </summary>
        protected abstract T GetTransformObject(T obj, Transform xForm);

        object IGeometryInput.UntransformedValue
        {
            get => this.UntransformedValue;
            set => this.UntransformedValue = value as List<T>;
        }

        protected List<T> valueForBinder => this.GlobalParameter ? this.UntransformedValue : this.ParamValue;

        public void ApplyTransform(Transform transform)
        {
            // Starting from the snapshot each time keeps transforms from stacking: a line from
            // (0,0,0) to (1,0,0), translated by (5,0,0) twice, still ends at (5,0,0) to (6,0,0).
            var clone = new List<T>(this.UntransformedValue ?? this.ParamValue); // Clone value from UntransformedValue (or ParamValue if not available)

            for (var i = 0; i < clone.Count; i++)
            {
                var obj = clone[i];
                var cloneObj = GetTransformObject(obj, transform);
                clone[i] = cloneObj;
            }

            // Calls the base AssignValue, not this class's override, so the snapshot keeps the
            // untransformed values.
            base.AssignValue(clone);
        }

        protected override void AssignValue(object val)
        {
            base.AssignValue(val);

            // Create a copy of the transformed values
            this.UntransformedValue = new List<T>(this.ParamValue);
        }

        protected override void GetInitialValue()
        {
            base.GetInitialValue();

            // Fills the snapshot only when none exists, so one restored from serialization is
            // kept.
            if (this.UntransformedValue == null)
            {
                // Create a copy of the transformed values
                this.UntransformedValue = new List<T>(this.ParamValue);
            }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            info.AddValue(nameof(UntransformedValue), this.UntransformedValue);
        }
    }
}
