/*
 * Holds picked GeometryBase objects for a property and moves them between two frames: the stored
 * origin geometry and a copy placed by LocalTransform. TransformedToPlane records which frame the
 * list is in. Each move builds duplicates in a new list, leaving earlier lists unchanged.
 * UpdateValue brings non-global values back to the origin frame before writing them, and then
 * places them again.
 */
using ApeCommon;
using ApeCommon.Adapters;
using Rhino.Geometry;
using System.Collections.Generic;
using System.Reflection;

namespace ApeCommon.Adapters
{
	public class GeometryPickerBinder<T> : PickerBinder<T>, IGeometryPicker where T : GeometryBase
    {
        private bool TransformedToPlane { get; set; }

        public Transform LocalTransform { get; set; }
        public bool IsGlobalParameter { get; set; }
        bool IGeometryPicker.TransformedToPlane { get => TransformedToPlane; set => TransformedToPlane = value; }

        public Plane BasePlane { get; set; }

        public GeometryPickerBinder(string name, string controlGroup, List<T> value, bool pickMultiple, int displayOrder, bool isGlobal, object concerningObject, bool isParent, PropertyInfo pInfo, IUIAdapter owner) : base(name, controlGroup, value, pickMultiple, displayOrder, concerningObject, isParent, pInfo, owner)
		{
			IsGlobalParameter = isGlobal;
        }

        /// <summary>
        /// Applies LocalTransform to a duplicate of each item. The flag check keeps a second call
        /// from transforming twice.
        /// </summary>
        public void TransformToPlane()
        {
            if (!TransformedToPlane)
            {
                List<T> outputValue = new List<T>();
                foreach (T geometry in value)
                {
                    T duplicateGeometry = geometry.Duplicate() as T;
                    duplicateGeometry.Transform(LocalTransform);
                    outputValue.Add(duplicateGeometry);
                }
                //Set the value to input object
                value = outputValue;

                TransformedToPlane = true;
            }
        }

        public void TransformToOrigin()
        {
            if (TransformedToPlane == true)
            {
                List<T> outputValue = new List<T>();

                // The inverse of LocalTransform undoes the placement, and then the
                // WorldXY-to-BasePlane map is applied; in the product below the right-hand factor
                // acts first.
                LocalTransform.TryGetInverse(out Transform localToWorldTransform);
                Transform worldToPlaneTransform = Transform.PlaneToPlane(Plane.WorldXY, BasePlane);

                foreach (T geometry in value)
                {
                    T duplicateGeometry = geometry.Duplicate() as T;
                    duplicateGeometry.Transform(worldToPlaneTransform * localToWorldTransform);
                    outputValue.Add(duplicateGeometry);
                }
                //Set the value to input object
                value = outputValue;

                TransformedToPlane = false;
            }
        }

        /// <summary>
        /// The write happens in the origin frame. Since TransformToPlane assigns a new list, the
        /// list handed to the property stays in that frame.
        /// </summary>
        public override void UpdateValue()
        {
            if (!IsGlobalParameter)
                TransformToOrigin();

            base.UpdateValue();

            if (!IsGlobalParameter)
                TransformToPlane();
        }

        public override void CopyValue(IControlBinder binder)
        {
            // The flag is copied along with the list, so this binder knows which frame the shared
            // geometry is in.
            base.CopyValue(binder);
            if (binder is IGeometryPicker geomBinder)
            {
                TransformedToPlane = geomBinder.TransformedToPlane;
            }
        }
    }
}
