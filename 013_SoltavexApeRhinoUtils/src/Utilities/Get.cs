/*
 * Wraps Rhino's interactive input: picking one or several objects with an optional whitelist of
 * ids, reading the current selection, and building a plane from three picked points. Both picking
 * methods clear the selection first unless preselection is allowed, and both accept an empty
 * answer. After a pick they either clear the selection or select what was picked.
 */
using System.Collections.Generic;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Commands;
using System;
using Rhino;
using Rhino.Input.Custom;
using Rhino.Input;
using Rhino.Display;

namespace Soltavex.Ape.RhinoUtils.Utilities {
    public class Get {
        /// <summary>
        /// GetObject subclass that carries an optional id list; its objInList method serves as the
        /// custom geometry filter.
        /// </summary>
        private class CustomGetObjects : GetObject {
            private List<Guid> objects;
            public CustomGetObjects() { }
            public CustomGetObjects(List<Guid> _objects) {
                objects = _objects;
            }

            public bool objInList(RhinoObject rhObject, GeometryBase geometry, ComponentIndex componentIndex) {
                bool objInList = true;
                // A null list lets every object through; otherwise only listed ids pass, so with
                // the list {A}, object B is refused.
                if (objects != null && !(objects.Contains(rhObject.Id)))
                    objInList = false;
                return objInList;
            }
        }

        /// <summary>
        /// Returns the picked object reference, or null when the user cancels or gives an empty
        /// answer, because either case yields a result other than Object.
        /// </summary>
        public static ObjRef GetObject(RhinoDoc doc, string message = "get object", ObjectType filter = ObjectType.AnyObject, bool group = true, bool preselect = false, bool select = false, List<Guid> objects = null) {

            if (!preselect) {
                doc.Objects.UnselectAll();
                doc.Views.Redraw();
            }

            CustomGetObjects go = new CustomGetObjects(objects);
            go.SetCustomGeometryFilter(new GetObjectGeometryFilter(go.objInList));
            go.SetCommandPrompt(message);
            // The filter is applied only when its value is above None; otherwise the default
            // geometry filter stays.
            if (filter > ObjectType.None)
                go.GeometryFilter = filter;
            go.SubObjectSelect = false;
            go.AcceptNothing(true);
            GetResult rc = go.Get();
            if (rc != GetResult.Object)
                return null;
            
            // With select false the pick leaves nothing selected. With select true each picked
            // object that still resolves is selected explicitly.
            if (!select) {
                doc.Objects.UnselectAll();
                doc.Views.Redraw();
            } else {
                if (go.Object(0).Object() != null)
                    go.Object(0).Object().Select(select);
            }

            return go.Object(0);
        }

        /// <summary>
        /// Multiple-pick variant: minimumCount and maximumCount are passed to GetMultiple, where a
        /// maximum of 0 means no upper limit. It returns null on cancel or an empty answer.
        /// </summary>
        public static List<ObjRef> GetObjects(RhinoDoc doc, string message = "get objects", ObjectType filter = ObjectType.AnyObject, bool group = true, bool preselect = false, bool select = false, List<Guid> objects = null, int minimumCount = 1, int maximumCount = 0) {

            if (!preselect) {
                doc.Objects.UnselectAll();
                doc.Views.Redraw();
            }

            CustomGetObjects go = new CustomGetObjects(objects);
            go.SetCustomGeometryFilter(new GetObjectGeometryFilter(go.objInList));
            go.SetCommandPrompt(message);
            if (filter > ObjectType.None)
                go.GeometryFilter = filter;
            go.SubObjectSelect = false;
            go.AcceptNothing(true);
            go.GroupSelect = group;
            GetResult rc = go.GetMultiple(minimumCount, maximumCount);
            if (rc != GetResult.Object)
                return null;

            if (!select) {
                doc.Objects.UnselectAll();
                doc.Views.Redraw();
            } else {
                for (var i = 0; i < go.ObjectCount; i++) {
                    if (go.Object(i).Object() != null)
                        go.Object(i).Object().Select(select);
                }
            }

            return new List<ObjRef>(go.Objects());
        }

        public static List<RhinoObject> SelectedObjects(RhinoDoc doc, bool includeLights = false, bool includeGrips = false) {
            var selectedObjects = new List<RhinoObject>();

            // Reads the selection of the active document and copies it into a new list.
            var objs = RhinoDoc.ActiveDoc.Objects.GetSelectedObjects(includeLights, includeGrips);
            foreach (var o in objs)
                selectedObjects.Add(o);

            return selectedObjects;
        }

        /// <summary>
        /// Asks for an origin, then a point along X, then a point toward Y, drawing a blue line
        /// from the origin while picking. Returns null if any pick does not succeed.
        /// </summary>
        public static Plane? GetPlane() {
            Point3d origin = Point3d.Unset;
            Point3d ptXaxis = Point3d.Unset;
            Point3d ptYaxis = Point3d.Unset;

            GetPoint gp = new GetPoint();
            gp.SetCommandPrompt("Select the origin for plane");
            gp.Get();
            if (gp.CommandResult() != Result.Success)
                return null;
            origin = gp.Point();

            gp = new GetPoint();
            gp.SetCommandPrompt("Select point in X_direction of plane");
            gp.SetBasePoint(origin, false);
            gp.PermitObjectSnap(true);
            gp.PermitTabMode(true);
            gp.DynamicDraw += (sender, e) => e.Display.DrawLine(origin, e.CurrentPoint, System.Drawing.Color.Blue);
            gp.Get();
            if (gp.CommandResult() != Result.Success)
                return null;
            ptXaxis = gp.Point();

            gp = new GetPoint();
            gp.SetCommandPrompt("Select point in Y-direction of block plane");
            gp.SetBasePoint(origin, false);
            gp.PermitObjectSnap(true);
            gp.PermitTabMode(true);
            gp.DynamicDraw += (sender, e) => e.Display.DrawLine(origin, e.CurrentPoint, System.Drawing.Color.Blue);
            gp.Get();
            if (gp.CommandResult() != Result.Success)
                return null;
            ptYaxis = gp.Point();

            var vectorX = ptXaxis - origin;
            var vectorY = ptYaxis - origin;
            // The Plane constructor makes the axes orthonormal: X follows the first direction and
            // Y is the part of the second direction perpendicular to X. An origin at (0,0,0) with
            // points (2,0,0) and (1,3,0) gives the world XY plane.
            return new Plane(origin, vectorX, vectorY);
        }
    }
}
