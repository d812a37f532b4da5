/*
 * Binds a list of Point3d to a property and moves the points between the origin frame and a placed
 * frame. It works like GeometryPickerBinder but uses struct copies instead of duplicates.
 * TransformedToPlane records which frame the list is in. For non-global parameters, UpdateValue
 * writes origin-frame points and then places them again.
 */
using ApeCommon;
using ApeCommon.Adapters;
using Rhino.Geometry;
using System.Collections.Generic;
using System.Reflection;

namespace ApeCommon.Adapters
{
	public class PointPickerBinder : PickerBinder<Point3d>, IGeometryPicker
    {
        public PointPickerBinder(string name, string controlGroup, List<Point3d> value, bool pickMultiple, int displayOrder, bool isGlobal, object concerningObject, bool isParent, PropertyInfo pInfo, IUIAdapter owner) : base(name, controlGroup, value, pickMultiple, displayOrder, concerningObject, isParent, pInfo, owner)
		{
			IsGlobalParameter = isGlobal;
        }

        public Transform LocalTransform { get; set; }
        public bool IsGlobalParameter { get; set; }
        bool IGeometryPicker.TransformedToPlane { get => TransformedToPlane; set => TransformedToPlane = value; }
        private bool TransformedToPlane { get; set; } = false;

        public Plane BasePlane { get; set; }

        public void TransformToPlane()
        {
            if (!TransformedToPlane)
            {
                List<Point3d> outputValue = new List<Point3d>();
                // Placement first maps BasePlane onto WorldXY and then applies LocalTransform,
                // because the right-hand factor of the product acts first.
                Transform planeToWorldTransform = Transform.PlaneToPlane(BasePlane, Plane.WorldXY);
                for (int c = 0; c < value.Count; c++)
                {
                    // Point3d is a struct, so this is a copy. Transforming it leaves the stored
                    // list untouched, and the result goes into a new list.
                    Point3d duplicatePoint = value[c];
                    duplicatePoint.Transform(LocalTransform * planeToWorldTransform);
                    outputValue.Add(duplicatePoint);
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
                // The reverse of TransformToPlane: undo LocalTransform, then map WorldXY back onto
                // BasePlane. A point that is placed and then returned ends where it began, as long
                // as the inverse exists.
                LocalTransform.TryGetInverse(out Transform localToWorldTransform);
                Transform worldToPlaneTransform = Transform.PlaneToPlane(Plane.WorldXY, BasePlane);
                List<Point3d> outputValue = new List<Point3d>();
                for (int c = 0; c < value.Count; c++)
                {
                    Point3d duplicatePoint = value[c];
                    duplicatePoint.Transform(worldToPlaneTransform * localToWorldTransform);
                    outputValue.Add(duplicatePoint);
                }
                //Set the value to input object
                value = outputValue;

                TransformedToPlane = false;
            }
        }

        /// <summary>
        /// Each TransformToPlane builds a new list, so the list the property receives keeps
        /// origin-frame points.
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
            base.CopyValue(binder);
            if(binder is IGeometryPicker geomBinder)
            {
                TransformedToPlane = geomBinder.TransformedToPlane;
            }
        }
    }
}
