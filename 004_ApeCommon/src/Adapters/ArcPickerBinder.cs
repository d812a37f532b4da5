/*
 * Keeps a list of picked Rhino arcs and moves them between a local block frame and world
 * coordinates around each value update. TransformToPlane maps every arc from BasePlane to WorldXY
 * and then applies LocalTransform, while TransformToOrigin removes LocalTransform and maps WorldXY
 * back to BasePlane. The TransformedToPlane flag, also reachable through IGeometryPicker, lets
 * each direction run only from the opposite state, so repeated calls do nothing. For non-global
 * parameters UpdateValue runs the base update while the arcs are in origin form, then returns them
 * to plane form.
 */
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.Reflection;
using Rhino.Geometry;

namespace ApeCommon.Adapters
{
    public class ArcPickerBinder : PickerBinder<Arc>, IGeometryPicker
    {
        /// <summary>
        /// True while the list holds plane-form arcs; it starts false, so the first
        /// TransformToPlane call converts and the first TransformToOrigin call does nothing.
        /// </summary>
        private bool TransformedToPlane { get; set; }

        public Transform LocalTransform { get; set; }
        public Plane BasePlane { get; set; }
        /// <summary>
        /// When true, UpdateValue skips both conversions and the arcs stay in whatever form they
        /// already have.
        /// </summary>
        public bool IsGlobalParameter { get; set; }

        bool IGeometryPicker.TransformedToPlane
        {
            get { return TransformedToPlane; }
            set { TransformedToPlane = value; }
        }

        public ArcPickerBinder(string name, string controlGroup, List<Arc> value, bool pickMultiple, int displayOrder, bool isGlobal, object concerningObject, bool isParent, PropertyInfo pInfo, IUIAdapter owner) : base(name, controlGroup, value, pickMultiple, displayOrder, concerningObject, isParent, pInfo, owner)
        {
            IsGlobalParameter = isGlobal;        
        }
    

        public void TransformToOrigin()
        {
            if (TransformedToPlane)
            {
                Transform tForm;
                LocalTransform.TryGetInverse(out tForm);

                var planeToPlane = Transform.PlaneToPlane(Plane.WorldXY, BasePlane);
                var newValue = new List<Arc>();
                for(var i = 0; i < value.Count; i++)
                {
                    // Arc is a value type, so val is a copy and transforming it leaves the old
                    // list untouched; that is why a new list is built and swapped in.
                    var val = value[i];
                   
                    // The right-hand factor applies first, so this undoes LocalTransform before
                    // mapping WorldXY back to BasePlane, the exact reverse of TransformToPlane.
                    val.Transform(planeToPlane * tForm); // transform curved collection
                    newValue.Add(val);
                }
                value = newValue;
                TransformedToPlane = false;
            }
        }
        public void TransformToPlane()
        {
            if(!TransformedToPlane)
            {
                var newValue = new List<Arc>();
                var planeToPlane = Transform.PlaneToPlane(BasePlane, Plane.WorldXY);
                for(var i = 0; i < value.Count; i++)
                {
                    var val = value[i];
                    
                    val.Transform(LocalTransform * planeToPlane); // transform curved collection
                    newValue.Add(val);
                }
                value = newValue;
                TransformedToPlane = true;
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
                // Taking the source's flag keeps the copied arcs and this binder in agreement
                // about their frame, so the next UpdateValue converts in the right direction.
                this.TransformedToPlane = gp.TransformedToPlane;
            }
        }
    }
}
