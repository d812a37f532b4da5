/*
 * Rhino user data that ties an object in the document to one value slot of a geometry picker
 * binder inside a UI adapter. When the object changes, ReplaceGeometry converts its geometry to
 * the binder's DataType through GetObject, rebuilds the binder's value list with that one slot
 * changed, and raises the static GeometryReplaced event with this instance's UserDataID.
 * BinderIndex picks the binder in Adapter.ControlBinders and ValueIndex picks the slot in it. Both
 * duplication paths copy every property, including UserDataID, so copies report under the same id.
 */
using ApeCommon.Adapters;
using Newtonsoft.Json.Linq;
using Soltavex.Ape.CommonUtils;
using Soltavex.Ape.DynamicEdit;
using System;
using System.Collections.Generic;

namespace Soltavex.Ape.DynamicEdit.CustomObjects
{
    public class ApeCustomUserData : Rhino.DocObjects.Custom.UserData, IApeCustomUserData
    {
        #region User Data Properties
        public Guid parentID { get; set; }
        public Rhino.Geometry.GeometryBase Geometry { get; set; }
        public IUIAdapter Adapter { get; set; }
        /// <summary>
        /// The as cast returns null when the binder at BinderIndex is not an IGeometryPicker.
        /// </summary>
        public IGeometryPicker PickerBinder { get { return Adapter.ControlBinders[BinderIndex] as IGeometryPicker; } }
        public Rhino.Geometry.Transform blockTransform { get; set; }
        public int BinderIndex { get; set; }
        public int ValueIndex { get; set; }
        public Type DataType { get; set; }
        public Guid UserDataID { get; set; }
        public override string Description => "Control Object";
        #endregion

        #region Extended User Data Properties and Methods

        /// <summary>
        /// Static, so one handler set is shared by every instance.
        /// </summary>
        public static EventHandler<ApeDynamicEditGeometryReplacedEventArgs> GeometryReplaced { get; set; }

        public ApeCustomUserData()
        {
            // Each new instance gets a fresh id; the copy paths overwrite it with the source's id.
            UserDataID = Guid.NewGuid();
        }
        public ApeCustomUserData(IUIAdapter adapter, Rhino.Geometry.Transform xForm, Guid IDParent, int binderIndex, int valueIndex, Type dataType, Rhino.Geometry.GeometryBase currentGeometry)
        {
            Adapter = adapter;
            blockTransform = xForm;
            parentID = IDParent;
            BinderIndex = binderIndex;
            ValueIndex = valueIndex;
            DataType = dataType;
            UserDataID = Guid.NewGuid();
            Geometry = currentGeometry;
        }
        #endregion

        public bool ReplaceGeometry(Rhino.DocObjects.RhinoObject rhinoObject)
        {
            var oldGeometry = rhinoObject.Geometry;

            // GetObject can replace the document object itself when conversion fails, before
            // returning a value or null.
            var objGeometry = GetObject(rhinoObject);
            if (objGeometry != null)
            {
                //Intercept this and replace with custom logic
                dynamic customList = Activator.CreateInstance(typeof(List<>).MakeGenericType(DataType));

                // The binder is dynamic because its Value list type depends on DataType, which is
                // only known at run time.
                var binder = (dynamic)PickerBinder;
                // Every existing value is copied except the slot at ValueIndex. For values [a, b,
                // c] and ValueIndex 1 the new list is [a, new, c]. If ValueIndex is outside the
                // list, nothing is replaced.
                for (int i = 0; i < binder.Value.Count; i++)
                {
                    if (i == ValueIndex)
                    {
                        customList.Add((dynamic)objGeometry);
                    }
                    else
                    {
                        customList.Add(binder.Value[i]);
                    }
                }
                // Assigning a new list, rather than changing the old one in place, replaces the
                // binder's value as a whole.
                binder.Value = customList;

                var args = new ApeDynamicEditGeometryReplacedEventArgs(UserDataID);
                GeometryReplaced?.Invoke(this, args);

                // Geometry takes the object's geometry as it was read on entry.
                Geometry = oldGeometry;
                return true;
            }
            return false;
        }

        public object GetObject(Rhino.DocObjects.RhinoObject rhinoObject)
        {
            // The geometry is duplicated so a value returned as-is is not the document object's
            // own instance.
            var geometry = rhinoObject.Geometry.Duplicate();
            var tolerance = SoltavexApePlugIn.Doc.ModelAbsoluteTolerance;

            // IsSubclassOf is false when the types are equal, so only a strict subtype of DataType
            // is returned here; an exact match goes through the checks below.
            if (geometry.GetType().IsSubclassOf(DataType))
            {
                return geometry;
            }
            if (geometry is Rhino.Geometry.Curve crv)
            {
                // A curve within model tolerance of a circle becomes a Circle value.
                if (DataType == typeof(Rhino.Geometry.Circle) && crv.TryGetCircle(out Rhino.Geometry.Circle circle, tolerance))
                {
                    return circle;
                }
                if (DataType == typeof(Rhino.Geometry.Circle))
                {
                    var binder = (CirclePickerBinder)PickerBinder;
                    var circ = binder.Value[ValueIndex];
                    // A curve that is not a circle gives null, so ReplaceGeometry leaves the
                    // binder unchanged.
                    return null;
                }
                else if (DataType == typeof(Rhino.Geometry.Line))
                {
                    if (crv.IsLinear(tolerance))
                    {
                        return new Rhino.Geometry.Line(crv.PointAtStart, crv.PointAtEnd);
                    }
                    var binder = (LinePickerBinder)PickerBinder;
                    // A non-linear curve is reverted in the document to the binder's current line,
                    // and that same line is returned.
                    SoltavexApePlugIn.Doc.Objects.Replace(rhinoObject.Id, binder.Value[ValueIndex]);
                    return binder.Value[ValueIndex];
                }
                else if (DataType == typeof(Rhino.Geometry.Arc))
                {
                    if (crv.TryGetArc(out Rhino.Geometry.Arc arc, tolerance))
                    {
                        // A curve that is not an arc falls through to the final null.
                        return arc;
                    }
                }
                else if (DataType == typeof(Rhino.Geometry.Rectangle3d))
                {
                    var binder = (RectanglePickerBinder)PickerBinder;
                    var recc = binder.Value[ValueIndex];
                    if (IsRectangle(crv, out Rhino.Geometry.Rectangle3d rec))
                    {
                        return rec;
                    }
                    // A curve that is not a rectangle is reset to the stored rectangle's outline
                    // in the document, and the method still returns null.
                    SoltavexApePlugIn.Doc.Objects.Replace(rhinoObject.Id, recc.ToPolyline());
                }
            }
            else if (geometry is Rhino.Geometry.Point p)
            {
                return p.Location;
            }
            else if (geometry is Rhino.Geometry.Surface sur)
            {
                // Surfaces are always handed back as a Brep.
                return sur.ToBrep();
            }
            else if (geometry is Rhino.Geometry.Brep b)
            {
                if (DataType == typeof(Rhino.Geometry.Plane))
                {
                    var binder = (PlanePickerBinder)PickerBinder;
                    // Only the first face is tested, so the brep needs at least one face; the
                    // result is checked with IsValid because the attempt may not produce a usable
                    // plane.
                    b.Faces[0].TryGetPlane(out Rhino.Geometry.Plane plane,SoltavexApePlugIn.Doc.ModelAbsoluteTolerance);
                    if (plane.IsValid)
                    {
                        return plane;
                    }

                    return null;
                }
                else
                {
                    return b;
                }
                
            }
            else if (geometry is Rhino.Geometry.Mesh m)
            {
                return m;
            }
            return null;
        }

        private bool IsRectangle(Rhino.Geometry.Curve curve, out Rhino.Geometry.Rectangle3d rectangle)
        {
            rectangle = Rhino.Geometry.Rectangle3d.Unset;
            // A curve that cannot be read as a polyline is never a rectangle.
            if (curve.TryGetPolyline(out Rhino.Geometry.Polyline pl))
            {
                if (IsRectangle(pl, out rectangle))
                {
                    return true;
                }
            }
            return false;
        }

        private bool IsRectangle(Rhino.Geometry.Polyline polyline, out Rhino.Geometry.Rectangle3d rectangle)
        {
            rectangle = Rhino.Geometry.Rectangle3d.CreateFromPolyline(polyline, out double w, out double h);
            // w and h are the two deviation values reported by CreateFromPolyline. The test passes
            // when their rounded sum is 0: 0.2 + 0.2 = 0.4 passes, 0.3 + 0.3 = 0.6 rounds to 1 and
            // fails, and 0.5 also passes because Math.Round rounds halves to even.
            if (Math.Round(w + h) == 0)
            {
                return true;
            }
            return false;
        }

        [Obsolete]
        private bool IsRectangle2(Rhino.Geometry.Polyline pl, out Rhino.Geometry.Rectangle3d rectangle)
        {
            rectangle = Rhino.Geometry.Rectangle3d.Unset;

            if (pl.IsClosed && pl.ToPolylineCurve().IsPlanar(SoltavexApePlugIn.Doc.ModelAbsoluteTolerance))
            {
                var isRectangle = true;

                Rhino.Geometry.Line firstSegment = pl.SegmentAt(0);

                // Every segment must meet the first at 90° or 180° once rounded to three decimals,
                // that is 1.571 or 3.142 radians, so a segment parallel to the first and pointing
                // the same way fails.
                for (int i = 1; i < pl.SegmentCount; i++)
                {
                    Rhino.Geometry.Line segment = pl.SegmentAt(i);
                    var angleDif = Math.Round(Rhino.Geometry.Vector3d.VectorAngle(firstSegment.UnitTangent, segment.UnitTangent), 3);
                    var rightAngle = Math.Round((Math.PI / 2), 3);
                    var fullAngle = Math.Round(Math.PI, 3);

                    if (angleDif != Math.Abs(rightAngle) && angleDif != Math.Abs(fullAngle))
                    {
                        return false;
                    }
                }

                if (isRectangle)
                {
                    rectangle = Rhino.Geometry.Rectangle3d.CreateFromPolyline(pl);
                    return true;
                }
            }

            return false;
        }
        protected override void OnTransform(Rhino.Geometry.Transform transform)
        {
            base.OnTransform(transform);
        }
        protected override void OnDuplicate(Rhino.DocObjects.Custom.UserData source)
        {
            // All properties are copied from the source, including UserDataID, so the copy shares
            // the source's id.
            if (source is ApeCustomUserData data)
            {
                Adapter = data.Adapter;
                blockTransform = data.blockTransform;
                parentID = data.parentID;
                BinderIndex = data.BinderIndex;
                ValueIndex = data.ValueIndex;
                DataType = data.DataType;
                UserDataID = data.UserDataID;
                Geometry = data.Geometry;
            }
            base.OnDuplicate(source);
        }

        public ApeCustomUserData Duplicate()
        {
            // The default constructor makes a new id, but the initializer then overwrites it with
            // this instance's UserDataID.
            var udata = new ApeCustomUserData
            {
                Adapter = this.Adapter,
                blockTransform = blockTransform,
                parentID = parentID,
                BinderIndex = BinderIndex,
                ValueIndex = ValueIndex,
                DataType = DataType,
                UserDataID = UserDataID,
                Geometry = Geometry
            };
            return udata;
        }
    }
}
