/*
 * Keeps a list of picked boxes and converts them between a local block frame and world
 * coordinates. TransformToPlane maps BasePlane to WorldXY and then applies LocalTransform;
 * TransformToOrigin reverses both steps in the opposite order. A private flag, exposed through
 * IGeometryPicker, records which form the list is in, so each conversion runs only from the other
 * form. For non-global parameters UpdateValue converts to origin form, runs the base update, and
 * converts back.
 */
using System.Collections.Generic;
using System.Reflection;
using Rhino.Geometry;

namespace ApeCommon.Adapters
{
    public class BoxPickerBinder : PickerBinder<Box>, IGeometryPicker
    {
        public Transform LocalTransform { get; set; }
        public bool IsGlobalParameter { get; set; }

        /// <summary>
        /// Starts false, so the list is treated as origin form until TransformToPlane has run once.
        /// </summary>
        private bool TransformedToPlane { get; set; }
        bool IGeometryPicker.TransformedToPlane
        {
            get { return TransformedToPlane; }
            set { TransformedToPlane = value; }
        }
        public Plane BasePlane { get; set; }

        public BoxPickerBinder(string name, string controlGroup, List<Box> value, bool pickMultiple, int displayOrder, bool isGlobal, object concerningObject, bool isParent, PropertyInfo pInfo, IUIAdapter owner) : base(name, controlGroup, value, pickMultiple, displayOrder, concerningObject, isParent, pInfo, owner)
        {
            IsGlobalParameter = isGlobal;
        }
        public void TransformToPlane()
        {
            if (!TransformedToPlane)
            {
                var newValue = new List<Box>();
                var planeToPlane = Transform.PlaneToPlane(BasePlane, Plane.WorldXY);
                for (var i = 0; i < value.Count; i++)
                {
                    // Box is a value type; val is a copy, so the transformed box has to be added
                    // to the new list rather than changed in place.
                    var val = value[i];

                    // The right-hand factor applies first: BasePlane is mapped onto WorldXY, then
                    // LocalTransform is applied.
                    val.Transform(LocalTransform * planeToPlane); // transform geometry collection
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
                var newValue = new List<Box>();
                for (var i = 0; i < value.Count; i++)
                {
                    var val = value[i];

                    // Reverses the order of TransformToPlane: LocalTransform is removed first,
                    // then WorldXY is mapped back onto BasePlane.
                    val.Transform(planeToPlane * tForm); // transform geometry collection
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
            // Runs between the two conversions, so for non-global parameters the base update
            // always works on origin-form boxes.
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
                // Copying the flag with the value keeps the next UpdateValue from converting the
                // copied boxes in the wrong direction.
                this.TransformedToPlane = gp.TransformedToPlane;
            }
        }
    }
}
