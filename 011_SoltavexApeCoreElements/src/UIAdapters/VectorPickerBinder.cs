/*
 * Binds a picker to a list of vectors and, while they are shown, keeps them in the block
 * instance's frame rather than the element's own frame. TransformToPlane and TransformToOrigin are
 * inverse steps guarded by TransformedToPlane, so neither runs twice in a row. For non-global
 * parameters, UpdateValue wraps the base write-back between them. GHElementAdapter sets
 * LocalTransform and BasePlane before calling TransformToPlane.
 */
using ApeCommon.Adapters;
using Rhino.Geometry;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices.WindowsRuntime;

namespace Soltavex.Ape.Core.Elements.UIAdapters
{
    public class VectorPickerBinder : PickerBinder<Vector3d>, IGeometryPicker
    {
        public VectorPickerBinder(string name, string controlGroup, List<Vector3d> value, bool pickMultiple, int displayOrder, bool isGlobal, object concerningObject, bool isParent, PropertyInfo pInfo, IUIAdapter owner) : base(name, controlGroup, value, pickMultiple, displayOrder, concerningObject, isParent, pInfo, owner)
        {
            IsGlobalParameter = isGlobal;
        }
        public Transform LocalTransform { get; set; }
        public bool IsGlobalParameter { get; set; }
        private bool TransformedToPlane { get; set; }
        /// <summary>
        /// The explicit interface member lets CopyValue read another picker's flag, while the class
        /// property stays private.
        /// </summary>
        bool IGeometryPicker.TransformedToPlane { get => TransformedToPlane; set => TransformedToPlane = value; }
        public Plane BasePlane { get; set; }

        public void TransformToPlane()
        {
            if (!TransformedToPlane)
            {
                List<Vector3d> newValue = new List<Vector3d>();
                Transform xformToPlane = Transform.PlaneToPlane(BasePlane, Plane.WorldXY);
                for (int j = 0; j < value.Count; j++)
                {
                    // Vector3d is a struct, so newVal is a copy; the stored list is replaced as a
                    // whole below.
                    Vector3d newVal = value[j];
                    // The right-hand factor applies first: the vector is mapped from the base
                    // plane to world XY, then by the instance transform.
                    newVal.Transform(LocalTransform * xformToPlane);
                    newValue.Add(newVal);
                }
                value = newValue;
                TransformedToPlane = true;
            }
        }
        public void TransformToOrigin()
        {
            if (TransformedToPlane)
            {
                // Reverses TransformToPlane: the instance transform is undone first, then world XY
                // is mapped back onto the base plane.
                LocalTransform.TryGetInverse(out Transform inv);
                Transform xformToOrigin = Transform.PlaneToPlane(Plane.WorldXY, BasePlane);
                List<Vector3d> newValue = new List<Vector3d>();
                for (int j = 0; j < value.Count; j++)
                {
                    Vector3d newVal = value[j];
                    newVal.Transform(xformToOrigin * inv);
                    newValue.Add(newVal);
                }
                value = newValue;
                TransformedToPlane = false;
            }
        }
        public override void UpdateValue()
        {
            // Non-global values are returned to the element's frame before the base class writes
            // them, then moved back for display.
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
            if (binder is IGeometryPicker geometryPicker)
            {
                // Copying the flag stops a later TransformToPlane from moving an already
                // transformed value a second time.
                TransformedToPlane = geometryPicker.TransformedToPlane;
            }
        }
        public List<GeometryBase> GetControlObjectGeometries()
        {
            // Returns a new empty list, so these pickers add no preview geometry.
            return new List<GeometryBase>();
        }
    }
}
