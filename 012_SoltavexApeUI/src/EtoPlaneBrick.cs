/*
 * Shows a plane input as an Eto panel tied to a binder on a UI adapter. The first plane's origin
 * and normal are exposed both as text and as RhinoCommon values. Editing any of them rebuilds a
 * one-plane list from the binder's first plane and assigns it to Value. The Value change handler
 * writes that list to the binder, updates the definition table and calls RefreshProperties.
 * RefreshProperties resets all four properties under SuspendUpdate, so the setters do not start
 * another rebuild. In multiple-pick mode the panel shows a list of picked planes instead.
 */
using ApeCommon.Adapters;
using ApeCommon.Data.Tables;
using Eto.Forms;
using Rhino;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Geometry;
using Rhino.Input.Custom;
using Rhino.Runtime;
using Soltavex.Ape.Core;
using Soltavex.Ape.RhinoUtils;
using Serilog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Soltavex.Ape.UI
{
    public class EtoPlaneBrick : EtoBrickBase<List<Plane>>
    {
        #region Local Variables
        /// <summary>
        /// Text and value forms of the first plane's origin and normal. RefreshProperties keeps
        /// them in step after each Value change.
        /// </summary>
        private string planeOriginCoordinates;
        private Point3d planeOrigin;
        private string planeNormalCoordinates;
        private Vector3d planeNormal;
        #endregion

        #region Public Properties
        // Brick Quick Edit Variables
        public string PlaneOriginCoordinates { get { return planeOriginCoordinates; } set { if (planeOriginCoordinates != value) { planeOriginCoordinates = value; OnPropertyChanged(); if (!SuspendUpdate) { updatePlaneCoordinates(value); } } } }
        /// <summary>
        /// Unlike the string setters, which skip unchanged text, this setter always raises the
        /// change and, unless SuspendUpdate is set, rebuilds the plane.
        /// </summary>
        public Point3d PlaneOrigin { get { return planeOrigin; } set { planeOrigin = value; OnPropertyChanged(); if (!SuspendUpdate) { updatePlaneOrigin(planeOrigin); } } }
        public string PlaneNormalCoordinates { get { return planeNormalCoordinates; } set { if (planeNormalCoordinates != value) { planeNormalCoordinates = value; OnPropertyChanged(); if (!SuspendUpdate) { updatePlaneNormalCoordinates(value); } } } }
        public Vector3d PlaneNormal { get { return planeNormal; } set { planeNormal = value; OnPropertyChanged(); if (!SuspendUpdate) { updatePlaneNormal(planeNormal); } } }
        public PlanePickerBinder Binder => (BinderIndex < Adapter?.ControlBinders?.Count) ? Adapter?.ControlBinders[BinderIndex] as PlanePickerBinder : null;
        #endregion
        /// <summary>
        /// SetProperties must run after Adapter and BinderIndex are set, because it reads the
        /// binder. The layout then reads the fields SetProperties fills.
        /// </summary>
        public EtoPlaneBrick(IUIAdapter uiAdapter, int BinderIndex)
        {
            Adapter = uiAdapter;
            this.BinderIndex = BinderIndex;
            HeaderButton = new ApeEtoCustomButton(PromptMessages.etoPickPlane);

            SetProperties();
            SetHeader(this, Binder, getObjectClick);
            if (!Binder.PickMultiple)
            {
                Content = GetBrickBorderLayout(GetLayout());
            }
            else
            {
                HeaderButton = new ApeEtoCustomButton(PromptMessages.etoListInput_PickPlanes);
                HeaderButton.Children.ToList()[0].MouseDown += MultiSelect;
                Content = GetBrickBorderLayout(GetListLayout(this));
            }

            // The binder is updated before RefreshProperties runs, so RefreshProperties reads the
            // new plane from Binder.Value rather than the previous one.
            PropertyChanged += (o, e) =>
            {
                if (e.PropertyName == "Value")
                {
                    Binder.Value = Value;
                    Binder.Expanded = IsBrickExpanded;
                    ApeDefinitionTable.Modify(Adapter, ((IRhinoUIAdapter)Adapter).UpdateAllInstances, true);
                    RefreshProperties();
                    RhinoDoc.ActiveDoc.Views.Redraw();
                }
            };
        }

        private void MultiSelect(object sender, MouseEventArgs e)
        {
            var planes = GeometryOps.GHGetPlaneList();
            // Needs at least one plane; picking none counts as no selection.
            if (planes != null && planes.Count > 0)
            {
                List<Plane> newPlanes = new List<Plane>();
                foreach (var plane in planes)
                {
                    if (plane.IsValid)
                        newPlanes.Add(plane);
                }
                Value = newPlanes;
                ListDataStore = UIStringOperations.GetPlaneCoordinateStrings(newPlanes);
            }
            else
            {
                Rhino.RhinoApp.WriteLine(PromptMessages.etoErrors_NoSelectionGetGeometry);
            }
        }

        /// <summary>
        /// Fills the backing fields directly, bypassing the setters, so no rebuild runs during
        /// construction. Binder.Value must hold at least one plane.
        /// </summary>
        public void SetProperties()
        {
            this.currentValue = Binder.Value;
            this.planeOrigin = Binder.Value[0].Origin;
            this.planeNormal = Binder.Value[0].Normal;
            this.planeOriginCoordinates = UIStringOperations.GetCoordinateString(Binder.Value[0].Origin);
            this.planeNormalCoordinates = UIStringOperations.GetVectorCoordinateString(Binder.Value[0].Normal);
            ListDataStore = UIStringOperations.GetPlaneCoordinateStrings(Binder.Value);
            IsBrickExpanded = Binder.Expanded;
        }
        #region Layouts
        #region GetLayout
        private Control GetLayout()
        {
            // Rows are counted by reflection over the public properties of EtoPlaneBrick plus two,
            // which leaves more than enough rows for the normal, origin and button rows.
            TableLayout masterLayout = new TableLayout(2, typeof(EtoPlaneBrick).GetProperties().Length + 2);

            EtoBrickBase<List<Plane>>.InitializeBrickLayout(masterLayout, Expander, HeaderButton);

            List<PropertyInfo> coordinates = new List<PropertyInfo>() { GetType().GetProperty("PlaneOriginCoordinates") };

            List<Control> Labels;
            List<Control> Inputs;
            // The normal row goes through the generic display builder. The origin row is appended
            // afterwards as coordinate text boxes that honor Binder.ReadOnly.
            GetBrickLayoutDisplayComponentLists(this, new List<string>() { PromptMessages.etoPropPlaneNormal }, new List<string>() { PlaneNormalCoordinates }, new List<string>() { "PlaneNormalCoordinates" }, out Labels, out Inputs);

            EtoBrickBase<List<Plane>>.AddCoordinateTextBoxes(Labels, Inputs, this, new List<string>() { PromptMessages.etoPropPlaneOrigin }, new List<string>() { PlaneOriginCoordinates }, coordinates, Binder.ReadOnly);

            var getOriginButton = new ApeEtoCustomButton(PromptMessages.etoSetPoint);
            getOriginButton.Children.ToList()[0].MouseDown += (o, e) =>
            {
                bool valid = false;
                // The current origin is passed as the default point. The pick is accepted only
                // when both the out flag and the returned point are valid.
                var getPoint = GeometryOps.GHInputGetPoint(PlaneOrigin, out valid)[0];
                if (getPoint.IsValid && valid)
                {
                    PlaneOrigin = getPoint;
                }
                else
                {
                    Rhino.RhinoApp.WriteLine(PromptMessages.etoErrors_NoSelectionGetGeometry);
                }
            };

            var getNormal = new ApeEtoCustomButton(PromptMessages.etoSetNormal);
            // Assigning PlaneNormal rebuilds the plane from the picked vector and the existing
            // origin.
            getNormal.Children.ToList()[0].MouseDown += (o, e) => { PlaneNormal = GeometryOps.GHInputGetVector()[0]; };
            if (Binder.ReadOnly)
            {
                getOriginButton.Enabled = false;
                getNormal.Enabled = false;
            }
            // The two buttons form one extra row: the origin button in the label column and the
            // normal button in the input column.
            Labels.Add(getOriginButton);
            Inputs.Add(getNormal);
            ExpandCollapseLayout(IsBrickExpanded, masterLayout, Labels, Inputs);
            Expander.PropertyChanged += (o, e) =>
            {
                if (e.PropertyName == "Value")
                {
                    ExpandCollapseLayout(Expander.Value, masterLayout, Labels, Inputs);
                }
            };
            return masterLayout;
        }
        #endregion

        /// <summary>
        /// If ApeGetPlane throws, objRef keeps default(Plane). Its zero axes fail IsValid, so the
        /// else branch runs and Value is left unchanged.
        /// </summary>
        private void getObjectClick(object sender, EventArgs e)
        {
            Plane objRef = default(Plane);
            try
            {
                objRef = GeometryOps.ApeGetPlane()[0];
            }
            catch
            {
                Log.Error(PromptMessages.etoErrors_NoSelectionGetGeometry);
                RhinoApp.WriteLine(PromptMessages.etoErrors_NoSelectionGetGeometry);
            }

            if (objRef.IsValid)
            {
                this.Value = new List<Plane>() { objRef };
            }
            else
            {
                RhinoApp.WriteLine(PromptMessages.etoErrors_NoSelectionGetGeometry);
            }
        }

        private void updatePlaneCoordinates(string coordinates)
        {
            // Example: the binder holds a plane at (0,0,0) with normal (0,0,1), and the text
            // parses to (5,0,0). The new plane sits at (5,0,0) with normal (0,0,1). Assigning
            // Value pushes it to the binder, and RefreshProperties then rewrites both text fields.
            List<Point3d> newPtList = GeometryOps.stringToPts(new List<string>() { coordinates });
            var prevPlane = Binder.Value[0];
            var newPlane = new Plane(newPtList[0], prevPlane.Normal);
            Value = new List<Plane>() { newPlane };
        }

        private void updatePlaneNormalCoordinates(string coordinates)
        {
            List<Vector3d> normals = GeometryOps.stringToVectors(new List<string>() { coordinates });
            Plane prevPlane = Binder.Value[0];
            // new Plane(origin, normal) derives fresh X and Y axes from the normal, so only the
            // origin and normal carry over from the previous plane.
            var newPlane = new Plane(prevPlane.Origin, normals[0]);
            Value = new List<Plane>() { newPlane };
        }
        /// <summary>
        /// Like the other update methods, this reads the binder's first plane, replaces one
        /// component and sets Value to exactly one plane.
        /// </summary>
        private void updatePlaneOrigin(Point3d origin)
        {
            var prevPlane = Binder.Value[0];
            var plane = new Plane(origin, prevPlane.Normal);
            Value = new List<Plane>() { plane };
        }

        private void updatePlaneNormal(Vector3d normal)
        {
            var prevPlane = Binder.Value[0];
            var plane = new Plane(prevPlane.Origin, normal);
            Value = new List<Plane>() { plane };
        }

        /// <summary>
        /// Sets the properties under SuspendUpdate so the setters' rebuild logic
        /// does not fire again and loop through Value.
        /// </summary>
        public void RefreshProperties()
        {

            // The flag is cleared only after all four assignments, so none of the setters calls an
            // update method. The string setters still raise change notifications, so bound text
            // boxes refresh.
            SuspendUpdate = true;
            this.PlaneOriginCoordinates = UIStringOperations.GetCoordinateString(Binder.Value[0].Origin);
            this.PlaneNormalCoordinates = UIStringOperations.GetCoordinateString(new Point3d(Binder.Value[0].Normal));
            this.PlaneOrigin = Binder.Value[0].Origin;
            this.PlaneNormal = Binder.Value[0].Normal;
            SuspendUpdate = false;

        }
        #endregion
    }
}
