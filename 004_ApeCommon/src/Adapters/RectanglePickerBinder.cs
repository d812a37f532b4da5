/*
 * Binds a list of Rectangle3d to a property and moves the rectangles between the origin frame and
 * a placed frame. Because Rectangle3d is a value type, each move transforms copies taken from the
 * list and collects them in a new list. TransformedToPlane tells which frame the current list
 * holds. UpdateValue returns non-global values to the origin frame for the write, then places them
 * again.
 */
using ApeCommon;
using ApeCommon.Adapters;
using Rhino.Geometry;
using System.Collections.Generic;
using System.Reflection;

namespace ApeCommon.Adapters
{
	public class RectanglePickerBinder : PickerBinder<Rectangle3d>, IGeometryPicker
    {
        public RectanglePickerBinder(string name, string controlGroup, List<Rectangle3d> value, bool pickMultiple, int displayOrder, bool isGlobal, object concerningObject, bool isParent, PropertyInfo pInfo, IUIAdapter owner) : base(name, controlGroup, value, pickMultiple, displayOrder, concerningObject, isParent, pInfo, owner)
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
                List<Rectangle3d> outputValue = new List<Rectangle3d>();
                // A placed rectangle has LocalTransform applied after the BasePlane-to-WorldXY
                // map, since the right-hand factor acts first.
                Transform planeToWorldTransform = Transform.PlaneToPlane(BasePlane, Plane.WorldXY);
                for (int c = 0; c < value.Count; c++)
                {
                    // Rectangle3d is a struct, so the indexer returns a copy and the transform
                    // changes only that copy before it joins the new list.
                    Rectangle3d duplicateRect = value[c];
                    duplicateRect.Transform(LocalTransform * planeToWorldTransform);
                    outputValue.Add(duplicateRect);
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
                // Undoes LocalTransform and then maps WorldXY onto BasePlane. This is the inverse
                // of the placement product, so a rectangle placed and then returned comes back to
                // its starting corners, provided the inverse exists.
                LocalTransform.TryGetInverse(out Transform localToWorldTransform);
                Transform worldToPlaneTransform = Transform.PlaneToPlane(Plane.WorldXY, BasePlane);
                List<Rectangle3d> outputValue = new List<Rectangle3d>();
                for (int c = 0; c < value.Count; c++)
                {
                    Rectangle3d duplicateRect = value[c];
                    duplicateRect.Transform(worldToPlaneTransform * localToWorldTransform);
                    outputValue.Add(duplicateRect);
                }
                //Set the value to input object
                value = outputValue;

                TransformedToPlane = false;
            }
        }

        /// <summary>
        /// Global parameters are written as stored. Local ones are written in the origin frame and
        /// then placed again.
        /// </summary>
        public override void UpdateValue()
        {
            if (!IsGlobalParameter)
                TransformToOrigin();

            base.UpdateValue();

            if (!IsGlobalParameter)
                TransformToPlane();
        }

        /// <summary>
        /// Copies the list from a matching binder and takes over its frame flag, so a later
        /// UpdateValue converts from the right frame.
        /// </summary>
        public override void CopyValue(IControlBinder binder)
        {
            base.CopyValue(binder);
            if (binder is IGeometryPicker geomBinder)
            {
                TransformedToPlane = geomBinder.TransformedToPlane;
            }
        }
    }
}
