/*
 * Toggles in-place editing of selected adaptive-part block instances, and creates editable
 * document geometry for one UI control binder. EditBlockETOTrigger collects instances through a
 * GetObject limited by ApeBlockFilter, then for each one either takes it out of ApeDynED's edit
 * set or adds a new ApeDynamicEditObject, redrawing after each and counting active blocks at the
 * end. GetEditObjects reads one binder from an adapter and adds one document object per bound
 * value. Each object carries an ApeCustomUserData recording the adapter, block transform, block
 * id, binder index and value index, and the new object ids and user-data ids come back in matching
 * order.
 */
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using ApeCommon.Adapters;
using ApeCommon.Data;
using ApeCommon.Data.Tables;
using Soltavex.Ape.DynamicEdit.CustomObjects;
using System.Linq;
using System.Drawing;

namespace Soltavex.Ape
{
    public static class ApeDynamicEditGet
    {
        public static void EditBlockETOTrigger()
        {
            GetObject go = new GetObject();
            // Only instance objects that resolve to an entry in ApeObjectTable can be picked or
            // pre-selected.
            go.SetCustomGeometryFilter(ApeBlockFilter);
            go.SetCommandPrompt("Please select Adaptive Parts Block(s)");
            go.EnablePreSelect(true, true);
            go.AcceptEnterWhenDone(true);
            // Minimum and maximum of zero let the user pick any number of objects and finish with
            // Enter.
            go.GetMultiple(0, 0);
            go.SubObjectSelect = false;
            if (go.Objects() != null)
            {
                ApeDynED dynED = ApeDynED.GetInstance();
                foreach (ObjRef objRef in go.Objects())
                {
                    Guid tempGuid = objRef.ObjectId;

                    // Selection acts as a toggle: a block already being edited leaves edit mode,
                    // any other block enters it.
                    if (ApeDynED.IsEditEnabled(tempGuid))
                    {
                        ApeDynED.Remove(tempGuid);
                    }
                    else
                    {
                        ApeDocObject apeObject = ApeObjectTable.GetFromBlockId(tempGuid);
                        // A null at any step makes the comparison false, so the object is still
                        // added; only an explicit false returns, which also skips the remaining
                        // selection, the redraw and CountActiveBlocks.
                        if (apeObject?.Definition?.EditPermissions?.EditAllowed == false)
                        {
                            return;
                        }

                        ApeDynED.Add(new ApeDynamicEditObject(apeObject));
                    }
                    // Redraws once per selected object so each added or removed edit state shows
                    // in the viewports.
                    SoltavexApePlugIn.Doc.Views.Redraw();
                }

                ApeDynED.CountActiveBlocks();
            }
            return;
        }

        /// <summary>
        /// Matches the custom geometry filter signature; it returns true only for block instances
        /// whose id maps to a stored adaptive-part object.
        /// </summary>
        public static Boolean ApeBlockFilter(RhinoObject rhinoObject, GeometryBase geometryBase, ComponentIndex componentIndex)
        {
            if (!(rhinoObject is InstanceObject instanceObject))
            {
                return false;
            }
            return ApeObjectTable.GetFromBlockId(instanceObject.Id) != null;
        }

        /// <summary>
        /// Used to initialize the UI data bindings for editable baked geo (duplicate from the adapter binders)
        /// </summary>
        public static List<Guid> GetEditObjects(IUIAdapter adapter, int index, Transform blockTransform, Guid blockGuid, out List<Guid> userDataIds)
        {
            var guids = new List<Guid>();
            userDataIds = new List<Guid>();

            // The same index is stored in every user data created below, tying each document
            // object back to this binder.
            var binder = adapter.ControlBinders[index];
            if (binder is CurvePickerBinder curveBinder)
            {
                foreach (var curve in curveBinder.Value)
                {
                    var att = new ObjectAttributes();
                    att.Name = "Edit Curve";
                    // IndexOf returns the first equal element, so with values [A, B, A] where the
                    // two A are equal, the stored indices are 0, 1, 0.
                    var cud = new ApeCustomUserData(adapter, blockTransform, blockGuid, index, curveBinder.Value.IndexOf(curve), typeof(Curve), (Curve)curve);
                    att.UserData.Add(cud);
                    var guid = SoltavexApePlugIn.Doc.Objects.AddCurve(curve, att);
                    guids.Add(guid);
                    userDataIds.Add(cud.UserDataID);
                }
            }
            else if (binder is PointPickerBinder pointBinder)
            {
                foreach (var point in pointBinder.Value)
                {
                    var att = new ObjectAttributes();
                    att.Name = "Edit Point";
                    // The point is wrapped in a Point geometry object so it can be handed to the
                    // user data as geometry.
                    var cud = new ApeCustomUserData(adapter, blockTransform, blockGuid, index, pointBinder.Value.IndexOf(point), typeof(Point3d), new Rhino.Geometry.Point(point));
                    att.UserData.Add(cud);
                    var guid = SoltavexApePlugIn.Doc.Objects.AddPoint(point, att);
                    guids.Add(guid);
                    userDataIds.Add(cud.UserDataID);
                }
            }
            else if (binder is RectanglePickerBinder rectangleBinder)
            {
                foreach (var rec in rectangleBinder.Value)
                {
                    var att = new ObjectAttributes();
                    att.Name = "Edit Rectangle";
                    // The rectangle is kept in the user data as a polyline curve built from its
                    // corners.
                    var cud = new ApeCustomUserData(adapter, blockTransform, blockGuid, index, rectangleBinder.Value.IndexOf(rec), typeof(Rectangle3d), (PolylineCurve)new PolylineCurve(rec.ToPolyline()));
                    att.UserData.Add(cud);
                    var guid = SoltavexApePlugIn.Doc.Objects.AddRectangle(rec, att);
                    guids.Add(guid);
                    userDataIds.Add(cud.UserDataID);
                }
            }
            else if (binder is PlanePickerBinder planeBinder)
            {
                // The loop runs over the surfaces and reads Value[i], so the surfaces must line up
                // in count and order with the bound planes.
                var srfs = planeBinder.GetRepresentativeSurfaces();
                for (int i = 0; i < srfs.Count; i++)
                {
                    Plane plane = planeBinder.Value[i];
                    var att = new ObjectAttributes();
                    att.Name = "Edit Plane";
                    att.ColorSource = ObjectColorSource.ColorFromObject;
                    att.ObjectColor = Color.Blue;
                    att.SetUserString("ControlType", "Plane");
                    // A wire density of -1 draws only the boundary wires of the plane surface.
                    att.WireDensity = -1;
                    var cud = new ApeCustomUserData(adapter, blockTransform, blockGuid, index, planeBinder.Value.IndexOf(plane), typeof(Plane), (Surface)srfs[i]);
                    att.UserData.Add(cud);
                    var guid = SoltavexApePlugIn.Doc.Objects.Add(srfs[i], att);
                    guids.Add(guid);
                    userDataIds.Add(cud.UserDataID);

                }
            }
            else if (binder is CirclePickerBinder circleBinder)
            {
                foreach (var circle in circleBinder.Value)
                {
                    var att = new ObjectAttributes();
                    att.Name = "Edit Circle";
                    // The circle is kept in the user data as an ArcCurve.
                    var cud = new ApeCustomUserData(adapter, blockTransform, blockGuid, index, circleBinder.Value.IndexOf(circle), typeof(Circle), (ArcCurve)new ArcCurve(circle));
                    att.UserData.Add(cud);
                    var guid = SoltavexApePlugIn.Doc.Objects.AddCircle(circle, att);
                    guids.Add(guid);
                    userDataIds.Add(cud.UserDataID);

                }
            }
            else if (binder is LinePickerBinder lineBinder)
            {
                foreach (var line in lineBinder.Value)
                {
                    var att = new ObjectAttributes();
                    att.Name = "Edit Line";
                    var cud = new ApeCustomUserData(adapter, blockTransform, blockGuid, index, lineBinder.Value.IndexOf(line), typeof(Line), (LineCurve)new LineCurve(line));
                    att.UserData.Add(cud);
                    var guid = SoltavexApePlugIn.Doc.Objects.AddLine(line, att);
                    guids.Add(guid);
                    userDataIds.Add(cud.UserDataID);

                }
            }
            // If the binder matches none of the handled types, both the returned list and
            // userDataIds are empty.
            return guids;
        }
    }

}
