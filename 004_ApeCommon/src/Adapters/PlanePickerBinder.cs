/*
 * Keeps a list of picked planes, converts them between a local block frame and world coordinates,
 * and can build a square surface for each one. TransformToPlane maps BasePlane to WorldXY and then
 * applies LocalTransform; TransformToOrigin reverses both steps in the opposite order. A private
 * flag, exposed through IGeometryPicker, records which form the list is in, so each conversion
 * runs only from the other form. For non-global parameters UpdateValue converts to origin form,
 * runs the base update, and converts back.
 */
using System.Collections.Generic;
using System.Reflection;
using Rhino.Geometry;

namespace ApeCommon.Adapters
{
    public class PlanePickerBinder : PickerBinder<Plane>, IGeometryPicker
    {
        public Transform LocalTransform { get; set; }
        public bool IsGlobalParameter { get; set; }

        /// <summary>
        /// False at construction, so the planes start out treated as origin form.
        /// </summary>
        private bool TransformedToPlane { get; set; }
        bool IGeometryPicker.TransformedToPlane
        {
            get { return TransformedToPlane; }
            set { TransformedToPlane = value; }
        }
        public Plane BasePlane { get; set; }

        public PlanePickerBinder(string name, string controlGroup, List<Plane> value, bool pickMultiple, int displayOrder, bool isGlobal, object concerningObject, bool isParent, PropertyInfo pInfo, IUIAdapter owner) : base(name, controlGroup, value, pickMultiple, displayOrder, concerningObject, isParent, pInfo, owner)
        {
            IsGlobalParameter = isGlobal;
        }
    
        public void TransformToPlane()
        {
            if (!TransformedToPlane)
            {
                var newValue = new List<Plane>();
                var planeToPlane = Transform.PlaneToPlane(BasePlane, Plane.WorldXY);
                for (var i = 0; i < value.Count; i++)
                {
                    // Plane is a value type, so val is a copy; the transformed copy goes into the
                    // new list that replaces value.
                    var val = value[i];

                    // The right-hand factor applies first: BasePlane onto WorldXY, then
                    // LocalTransform.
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
                var newValue = new List<Plane>();
                for (var i = 0; i < value.Count; i++)
                {
                    var val = value[i];

                    // The reverse of TransformToPlane in reverse order: the inverse of
                    // LocalTransform, then WorldXY back onto BasePlane.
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
                // Takes over the source's flag so the next UpdateValue converts the copied planes
                // in the right direction.
                this.TransformedToPlane = gp.TransformedToPlane;
            }
        }

        /// <summary>
        /// Builds one square surface per plane, in whichever frame the list is currently in; an
        /// empty list gives an empty result.
        /// </summary>
        public virtual List<Surface> GetRepresentativeSurfaces()
        {
            var result = new List<Surface>();
            foreach(Plane p in value)
            {
                // Both intervals run from -50 to 50, so each square is 100 units wide and centred
                // on the plane's origin along its X and Y axes.
                result.Add(new PlaneSurface(p, new Interval(-50, 50), new Interval(-50, 50)));
            }
            return result;
        }
    }
}
