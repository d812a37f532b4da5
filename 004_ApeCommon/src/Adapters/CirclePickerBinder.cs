/*
 * Keeps a list of picked circles and converts them between a local block frame and world
 * coordinates. TransformToPlane maps BasePlane to WorldXY and then applies LocalTransform;
 * TransformToOrigin removes LocalTransform and maps back to BasePlane. A private flag, exposed
 * through IGeometryPicker, records which form the list is in, so each conversion runs only from
 * the other form. For non-global parameters UpdateValue converts to origin form, runs the base
 * update, and converts back.
 */
using System.Collections.Generic;
using System.Reflection;
using Rhino.Geometry;

namespace ApeCommon.Adapters
{
    public class CirclePickerBinder : PickerBinder<Circle>, IGeometryPicker
    {
        /// <summary>
        /// False at construction, so the list starts out treated as origin form.
        /// </summary>
        private bool TransformedToPlane { get; set; }

        public Transform LocalTransform { get; set; }
        public bool IsGlobalParameter { get; set; }

        bool IGeometryPicker.TransformedToPlane
        {
            get { return TransformedToPlane; }
            set { TransformedToPlane = value; }
        }
        public Plane BasePlane { get; set; }

        public CirclePickerBinder(string name, string controlGroup, List<Circle> value, bool pickMultiple, int displayOrder, bool isGlobal, object concerningObject, bool isParent, PropertyInfo pInfo, IUIAdapter owner) : base(name, controlGroup, value, pickMultiple, displayOrder, concerningObject, isParent, pInfo, owner)
        {
            IsGlobalParameter = isGlobal;
        }

        public void TransformToPlane()
        {
            if (!TransformedToPlane)
            {
                var newValue = new List<Circle>();
                var planeToPlane = Transform.PlaneToPlane(BasePlane, Plane.WorldXY);
                for (var i = 0; i < value.Count; i++)
                {
                    // Circle is a value type, so val is a copy; the transformed copy goes into a
                    // new list that then replaces value.
                    var val = value[i];

                    // The right-hand factor applies first, so the circle is carried from BasePlane
                    // onto WorldXY before LocalTransform is applied.
                    val.Transform(LocalTransform * planeToPlane); // transform curved collection
                    newValue.Add(val);
                }
                value = newValue;
                TransformedToPlane = true;
            }
        }
        public void TransformToOrigin()
        {
            if (TransformedToPlane)
            {
                Transform tForm;
                LocalTransform.TryGetInverse(out tForm);

                var planeToPlane = Transform.PlaneToPlane(Plane.WorldXY, BasePlane);
                var newValue = new List<Circle>();
                for (var i = 0; i < value.Count; i++)
                {
                    var val = value[i];

                    // The reverse of TransformToPlane in reverse order: the inverse of
                    // LocalTransform first, then WorldXY back onto BasePlane.
                    val.Transform(planeToPlane * tForm); // transform curved collection
                    newValue.Add(val);
                }
                value = newValue;
                TransformedToPlane = false;
            }
        }

        public override void UpdateValue()
        {
            if (!IsGlobalParameter)
            {
                TransformToOrigin();
            }
            // Sits between the two conversions, so for non-global parameters the base update
            // always sees origin-form circles.
            base.UpdateValue();
            if (!IsGlobalParameter)
            {
                TransformToPlane();
            }
        }

        public override void CopyValue(IControlBinder binder)
        {
            base.CopyValue(binder);
            if (binder is IGeometryPicker gp)
            {
                // Takes over the source's flag so the next UpdateValue converts the copied circles
                // in the right direction.
                this.TransformedToPlane = gp.TransformedToPlane;
            }
        }
    }
}
