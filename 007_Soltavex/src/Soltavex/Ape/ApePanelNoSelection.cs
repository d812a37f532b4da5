/*
 * Shows a Rhino side panel that offers a toolbar of plugin commands when nothing is selected and,
 * when one object is selected, an editor "brick" chosen from that object's geometry type. Document
 * selection events pass through an idle gate: a handler runs at once if Rhino has gone idle since
 * the last handled event, and otherwise it is stored in EventDue and run on the next Idle tick.
 * Pending events overwrite each other, so after a burst only the latest one runs. All handlers
 * share SelectedObjects, masterLayout and the static BlockTitle label, which every branch rewrites
 * to name what is shown.
 */
using ApeCommon.Data;
using ApeCommon.Data.Tables;
using Eto.Drawing;
using Eto.Forms;
using Soltavex.Ape.UI;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Soltavex.Ape.RhinoUtils.Extensions;
using ApeCommon.Adapters;
using Soltavex.Ape.UIStatic;

namespace Soltavex.Ape
{
    public class ApePanelNoSelection : ApePanelMiddleBase
    {
        /// <summary>
        /// Static, so every instance writes to the same label; the first constructor swaps in the
        /// caller's label, so the last panel built decides where titles appear.
        /// </summary>
        public static Label BlockTitle { get; set; } = new Label();

        delegate void DueMethod();

        /// <summary>
        /// Holds at most one deferred handler; each selection event clears it before deciding
        /// whether to defer, and OnIdleGeneral clears it after running it.
        /// </summary>
        private DueMethod EventDue;
        private ApePanel apePanel { get; set; }

        public RhinoObject RhinoObject { get; set; }

        TableLayout masterLayout { get; set; }
        internal TableLayout noSelectionLayout { get; set; }

        internal TableLayout layout { get; set; }

        public RhinoObject rhinoObject { get; set; }
        public RhinoObject[] rhinoObjects { get; set; }

        [Obsolete]
        private bool RhinoObjectsBeingTransformed { get; set; }

        [Obsolete]
        private bool RhinoObjectsBeingReplaced { get; set; }
        /// <summary>
        /// Starts false and is set by the first Idle tick; an event arriving while it is true runs
        /// immediately and sets it back to false.
        /// </summary>
        private bool BeenIdle { get; set; }

        /// <summary>
        /// Written by OnSelection before any deferral, so a deferred HandleOnSelection reads the
        /// array from the most recent selection event.
        /// </summary>
        private RhinoObject[] SelectedObjects { get; set; }

        /// <summary>
        /// Used as the toolbar width, the table width and the horizontal scroll size, so one change
        /// keeps all three in step.
        /// </summary>
        int layoutWidthThreshold { get; } = 280;


        public ApePanelNoSelection(Label titleLabel) : base()
        {
            masterLayout = new TableLayout();
            masterLayout.Style = "HeaderTableLayout";
            // Replaces the table made just above with MiddleBorder, which CreateNoSelectionLayout
            // fills with the toolbar and returns; that border becomes the panel content.
            masterLayout = CreateNoSelectionLayout();
            Content = masterLayout;
            BlockTitle = titleLabel;


            // Selection events feed the idle gate, and Idle drives it; without the Idle
            // subscription BeenIdle would never become true and every event would stay pending.
            RhinoDoc.SelectObjects += OnSelection;
            RhinoDoc.DeselectAllObjects += OnDeselectAll;
            RhinoDoc.DeselectObjects += OnDeselection;
            RhinoDoc.BeforeTransformObjects += BeforeObjectTransform;
            RhinoDoc.ReplaceRhinoObject += RhinoDoc_ReplaceRhinoObject;
            RhinoApp.Idle += OnIdleGeneral;
        }

        /// <summary>
        /// Sets the panel's scroll and border behaviour, then puts the toolbar in MiddleBorder in
        /// place of what it held and returns MiddleBorder rather than the new table.
        /// </summary>
        TableLayout CreateNoSelectionLayout()
        {
            TableLayout b = new TableLayout() { Style = "ApeBrickCollection", Width = layoutWidthThreshold };

            ExpandContentHeight = true;
            ExpandContentWidth = true;
            Border = BorderType.None;
            ScrollSize = new Size(layoutWidthThreshold, -1);

            b.Rows.Add(new ApePanelToolbar("Adaptive Profiles", layoutWidthThreshold, GetToolbarEventHandlers()));
            // The null row is the last row and takes the spare height, which keeps the toolbar at
            // the top of the panel.
            b.Rows.Add(null);

            // Clearing first means repeated calls from ClearAll swap the toolbar table instead of
            // stacking a new one under the old.
            MiddleBorder.Rows.Clear();
            MiddleBorder.Rows.Add(b);
            return MiddleBorder;
        }

        /// <summary>
        /// Handlers are handed to the toolbar in this list order, so the order has to match the
        /// toolbar's button order.
        /// </summary>
        List<EventHandler> GetToolbarEventHandlers()
        {
            List<EventHandler> handlers = new List<EventHandler>();
            handlers.Add(RunCreateProfile);
            handlers.Add(RunRenameProfile);
            handlers.Add(RunCreateExtrusion);
            handlers.Add(RunPTEditMode);
            handlers.Add(RunAddProfileHoles);
            handlers.Add(RunDynamicEdit);
            handlers.Add(RunSubtractSolid);
            handlers.Add(RunConvertExtrusion);
            handlers.Add(RunExtractProfile);
            return handlers;


            // Each local handler runs one plugin command; the trailing space ends the command-line
            // input, and passing false keeps the script text from being echoed.
            void RunCreateProfile(object o, EventArgs e)
            {
                RhinoApp.RunScript("_apeCreateProfileSection ", false);
            }

            void RunCreateExtrusion(object o, EventArgs e)
            {
                RhinoApp.RunScript("_apeExtrudeProfile ", false);
            }

            void RunRenameProfile(object o, EventArgs e)
            {
                RhinoApp.RunScript("_apeChangeProfileSectionName ", false);
            }

            void RunPTEditMode(object o, EventArgs e)
            {
                RhinoApp.RunScript("_apeEditFeatures ", false);
            }

            void RunAddProfileHoles(object o, EventArgs e)
            {
                RhinoApp.RunScript("_apeAddProfileHole ", false);
            }

            void RunDynamicEdit(object o, EventArgs e)
            {
                RhinoApp.RunScript("_apeEditBlocks ", false);
            }

            void RunSubtractSolid(object o, EventArgs e)
            {
                RhinoApp.RunScript("_apeSubtractSolid ", false);
            }

            void RunConvertExtrusion(object o, EventArgs e)
            {
                RhinoApp.RunScript("_apeConvertExtrusionToProfile3D ", false);
            }

            void RunExtractProfile(object o, EventArgs e)
            {
                RhinoApp.RunScript("_apeExtractProfileSection ", false);
            }
        }

        /// <summary>
        /// Builds a dropdown of block definition names, one per ApeObjectTable entry in table
        /// order, instead of the toolbar layout; when the plugin instance is null the panel is left
        /// without content.
        /// </summary>
        public ApePanelNoSelection(ApePanel panel)
        {
            apePanel = panel;

            if (SoltavexApePlugIn.Instance != null)
            {
                new ObjectEnumeratorSettings().ObjectTypeFilter = ObjectType.InstanceDefinition;
                ApeObjectTable apeObjects = ApeObjectTable.Instance;
                List<string> lib = new List<string>();
                RhinoApp.WriteLine(ApeObjectTable.Count.ToString());
                RhinoApp.WriteLine(RhinoDoc.ActiveDoc.Objects.Count.ToString());
                // Reads each entry's instance definition name, so the dropdown shows the same
                // count as ApeObjectTable.Count written to the command line above.
                for (int i = 0; i < ApeObjectTable.Count; i++)
                {
                    RhinoDoc.ActiveDoc.Objects.FindId(apeObjects[i].BlockId);
                    ApeDocObject ad = apeObjects[i];
                    lib.Add(ad.Definition.GetInstanceDefinition().Name);
                }

                var dropdown = new DropDown();
                dropdown.DataStore = lib;
                // Selects the first name, so an empty table leaves the dropdown with no valid item
                // to show.
                dropdown.SelectedIndex = 0;

                // A 4-by-1 grid with the dropdown in cell 0; columns 0, 2 and 3 share extra width
                // and column 1 keeps its natural size.
                var layout = new TableLayout(4, 1);
                layout.Style = "HeaderTableLayout";
                layout.Add(dropdown, new Eto.Drawing.Point(0, 0));
                layout.Add(null, new Eto.Drawing.Point(1, 0));
                layout.Add(null, new Eto.Drawing.Point(2, 0));
                layout.Add(null, new Eto.Drawing.Point(3, 0));
                layout.SetRowScale(0, true);
                layout.SetColumnScale(0, true);
                layout.SetColumnScale(1, false);
                layout.SetColumnScale(2, true);
                layout.SetColumnScale(3, true);
                Content = layout;
            }
            else
            {
                Content = null;
            }
        }
        /// <summary>
        /// Runs once per change from busy to idle. For example, select A, then B before any Idle:
        /// B's handler replaces A's in EventDue, and the next tick sets BeenIdle and runs only B's
        /// handler.
        /// </summary>
        private void OnIdleGeneral(object sender, EventArgs e)
        {
            if (!BeenIdle)
            {
                // Set before the pending handler runs, so the next selection event after this tick
                // is handled at once instead of being deferred.
                BeenIdle = true;

                if (EventDue != null)
                {
                    EventDue();
                }
                EventDue = null;
            }
        }

        /// <summary>
        /// The selected objects are stored before the idle check so that a deferred
        /// HandleOnSelection still sees this event's objects.
        /// </summary>
        public void OnSelection(object sender, RhinoObjectSelectionEventArgs e)
        {
            SelectedObjects = e.RhinoObjects;
            EventDue = null;

            if (!BeenIdle)
            {
                EventDue = new DueMethod(HandleOnSelection);

            }
            else
            {
                HandleOnSelection();
                // Reset after handling so a further event before the next Idle tick is deferred,
                // which collapses a quick series of events into one refresh.
                BeenIdle = false;
            }
        }

        public void OnDeselection(object sender, RhinoObjectSelectionEventArgs e)
        {
            // Deselection and deselect-all both end in ClearAll, so whichever of them arrives last
            // decides the pending action.
            EventDue = null;

            if (!BeenIdle)
            {
                EventDue = new DueMethod(HandleOnDeselection);
            }
            else
            {
                HandleOnDeselection();
                BeenIdle = false;
            }
        }

        public void OnDeselectAll(object sender, RhinoDeselectAllObjectsEventArgs e)
        {
            EventDue = null;
            if (!BeenIdle)
            {
                EventDue = new DueMethod(HandleOnDeselectAll);
            }
            else
            {
                HandleOnDeselectAll();
                BeenIdle = false;
            }
        }

        private void RhinoDoc_ReplaceRhinoObject(object sender, RhinoReplaceObjectEventArgs e)
        {

        }

        private void BeforeObjectTransform(object sender, RhinoTransformObjectsEventArgs e)
        {

        }

        ApeCommon.Adapters.CutterAdapter GetFeatureAdapter(RhinoObject rhinoObject)
        {
            return null;
        }




        protected override void Dispose(bool disposing)
        {
            // Detaches the selection handlers, because the static RhinoDoc events would otherwise
            // keep calling this panel after it is disposed.
            RhinoDoc.SelectObjects -= OnSelection;
            RhinoDoc.DeselectAllObjects -= OnDeselectAll;
            RhinoDoc.DeselectObjects -= OnDeselection;
            base.Dispose(disposing);
        }

        private void OnIdleAfterTransform(object sender, EventArgs e)
        {

        }

        private void OnIdleAfterReplace(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// handler for all selection, both one and many.
        /// </summary>
        void HandleOnSelection()
        {
            // A null or empty selection does nothing, so the current layout and title stay as they
            // were.
            if (SelectedObjects != null && SelectedObjects.Length > 0)
            {
                if (SelectedObjects.Length == 1)
                {
                    ClearAll();
                    // Looks up the object again by Id in its own document so the panel keeps the
                    // table's current instance rather than the one carried by the event.
                    var baseObj = SelectedObjects[0].Document.Objects.Find(SelectedObjects[0].Id);
                    RhinoObject = baseObj;
                    BlockTitle.Text = "Rhino Object";
                    CreateNonApeLayout(baseObj);

                }
                else
                {
                    // With several objects only the array and the title change; the layout shown
                    // before stays in place.
                    rhinoObjects = SelectedObjects;
                    BlockTitle.Text = "Multiple Geometries Selected";
                }
            }
        }

        void HandleOnDeselection()
        {
            ClearAll();
        }

        void HandleOnDeselectAll()
        {
            ClearAll();
        }

        void ClearAll()
        {
            // Rebuilds the toolbar view through CreateNoSelectionLayout, which also resets scroll
            // and border settings on the panel.
            masterLayout = CreateNoSelectionLayout();
            Content = masterLayout;
            BlockTitle.Text = PromptMessages.etoPanelTitle_NoSelection;

        }

        /// <summary>
        /// Picks the first matching branch in a fixed order, adds that brick to a fresh table, and
        /// then adds the object's name to the title. Block references get only a title. Objects
        /// that match no branch, such as mitered extrusions, show an empty table titled "Rhino
        /// Object".
        /// </summary>
        private void CreateNonApeLayout(RhinoObject obj)
        {
            bool HasBeenCreated = false;

            masterLayout = new TableLayout();

            BlockTitle.Text = "Rhino Object";



            if (obj.ObjectType == ObjectType.InstanceReference)
            {
                BlockTitle.Text = "Block";
            }
            else
            {
                if (obj.Geometry is Rhino.Geometry.Point)
                {
                    Point3d pnt = (obj.Geometry as Rhino.Geometry.Point).Location;
                    //Add geometry to the EtoPointBrick
                    var point = new EtoPointBrick(new List<Point3d>() { pnt }, obj.Id);
                    masterLayout.Rows.Add(point);
                    BlockTitle.Text = "Point";
                }
                else if (obj.Geometry is LineCurve)
                {
                    Line line = (obj.Geometry as LineCurve).Line;
                    var lineBrick = new EtoLineBrick(new List<Line>() { line }, obj.Id);
                    masterLayout.Rows.Add(lineBrick);
                    HasBeenCreated = true;
                    BlockTitle.Text = "Line";
                }
                else if (obj.Geometry is ArcCurve && !(obj.Geometry as ArcCurve).IsClosed)
                {
                    Arc arc = (obj.Geometry as ArcCurve).Arc;
                    var arcBrick = new EtoArcBrick(new List<Arc>() { arc }, obj.Id);
                    masterLayout.Rows.Add(arcBrick);
                    BlockTitle.Text = "Arc";
                }
                else if (obj.Geometry is Curve && (obj.Geometry as Curve).TryGetPolyline(out Polyline goodPLine) && goodPLine.Count <= 2 && !HasBeenCreated)
                {
                    Line line = new Line(goodPLine[0], goodPLine[1]);
                    var lineBrick = new EtoLineBrick(new List<Line>() { line }, obj.Id);
                    masterLayout.Rows.Add(lineBrick);
                    BlockTitle.Text = "Line";
                }
                else if (obj.Geometry is Curve && (obj.Geometry as Curve).TryGetCircle(out Circle c))
                {
                    var circle = new EtoCircleBrick(new List<Circle>() { c }, obj.Id);
                    masterLayout.Rows.Add(circle);
                    BlockTitle.Text = "Circle";
                }
                else if (obj.Geometry is Curve curv && !(obj.Geometry is LineCurve) && !curv.TryGetCircle(out _) && !curv.TryGetPolyline(out _) && !CurveIsRect(obj) && !(obj.Geometry is ArcCurve))
                {
                    //Add geometry to the EtoCurveBrick
                    var curve = new EtoCurveBrick(new List<Curve>() { curv }, obj.Id);
                    masterLayout.Rows.Add(curve);
                    BlockTitle.Text = "Curve";
                }
                //ADD BOX EXTRUSION
                else if (obj.Geometry is Extrusion extr && ExtIsBox(obj))
                {
                    Brep brep = extr.ToBrep();
                    Point3d centroid = AreaMassProperties.Compute(brep.Faces[0]).Centroid;
                    int index = 0;
                    // Keeps the face whose centroid has the lowest Z, starting from face 0. For a
                    // box on the ground plane that is the bottom face.
                    for (int i = 1; i < brep.Faces.Count(); i++)
                    {
                        if (AreaMassProperties.Compute(brep.Faces[i]).Centroid.Z < centroid.Z)
                        {
                            centroid = AreaMassProperties.Compute(brep.Faces[i]).Centroid;
                            index = i;
                        }
                    }
                    brep.Faces[index].TryGetPlane(out Plane pln);
                    // Aligns the box to the bottom face's plane but centres it on the whole solid,
                    // so the Box built from the Brep is oriented by that face.
                    pln.Origin = AreaMassProperties.Compute(brep).Centroid;
                    Box bx = new Box(pln, brep);
                    var box = new EtoBoxBrick(new List<Box>() { bx }, obj.Id);
                    masterLayout.Rows.Add(box);
                    BlockTitle.Text = "Box";
                }
                //Add Plane Surface
                else if (obj.Geometry is Brep b)
                {
                    // Reads face 0 before the face-count test, so every Brep reaching this branch
                    // must have at least one face.
                    Curve outerCurve = b.Faces[0].OuterLoop.To3dCurve();
                    if (b.Faces.Count() == 1 && b.Faces[0].IsPlanar())
                    {
                        if (outerCurve.IsPolyline())
                        {
                            if (outerCurve.TryGetPolyline(out Polyline outerPolyline))
                            {
                                var corners = outerPolyline.ToArray();
                                // Compares the two diagonals with exact equality. A 2-by-1
                                // rectangle with corners (0,0), (2,0), (2,1), (0,1) and the start
                                // repeated has two diagonals of √5 and five points, so it gets the
                                // plane brick; a trapezoid's diagonals differ and it gets the
                                // planar brick.
                                if (corners[0].DistanceTo(corners[2]) == corners[1].DistanceTo(corners[3]) && outerPolyline.Count() == 5)
                                {
                                    var plane = new EtoPlaneSurfBrick(new List<Brep>() { b }, obj.Id);
                                    masterLayout.Rows.Add(plane);
                                    BlockTitle.Text = "Surface";
                                }
                                else
                                {
                                    var plane = new EtoPlanarSurfBrick(new List<Brep>() { b }, obj.Id);
                                    masterLayout.Rows.Add(plane);
                                    BlockTitle.Text = "Surface";
                                }
                            }
                        }
                        else
                        {
                            var plane = new EtoPlanarSurfBrick(new List<Brep>() { b }, obj.Id);
                            masterLayout.Rows.Add(plane);
                            BlockTitle.Text = "Surface";
                        }
                    }
                    else if (b.Surfaces[0].IsSphere())
                    {
                        var sphere = new EtoSphereBrick(new List<Brep>() { b }, obj.Id);
                        masterLayout.Rows.Add(sphere);
                        BlockTitle.Text = "Sphere";
                    }
                    //Checks for Surface by seeing if there is only one face in a brep
                    else if (b.Faces.Count() == 1)
                    {
                        var surface = new EtoSurfaceBrick(new List<Brep>() { b }, obj.Id);
                        masterLayout.Rows.Add(surface);
                        if (b.Faces[0].IsPlanar())
                            BlockTitle.Text = "Surface";
                        else BlockTitle.Text = "Non-Planar Surface";
                    }
                    else if (b.Surfaces[0].IsCone())
                    {
                        var cone = new EtoConeBrick(new List<Brep>() { b }, obj.Id);
                        masterLayout.Rows.Add(cone);
                        BlockTitle.Text = "Cone";
                    }
                    else if (b.Faces.Count > 1)
                    {
                        var brep = new EtoBrepBrick(new List<Brep>() { b }, obj.Id);
                        masterLayout.Rows.Add(brep);
                        BlockTitle.Text = "Brep";
                    }
                }
                else if (CheckPolyline(obj, out Polyline ply))
                {
                    var polyline = new EtoPolylineBrick(ply, obj.Id);
                    masterLayout.Rows.Add(polyline);
                    BlockTitle.Text = "Polyline";
                }
                else if (CheckRectangle(obj, out Rectangle3d rect))
                {
                    var rectangle = new EtoRectangleBrick(new List<Rectangle3d>() { rect }, obj.Id);
                    masterLayout.Rows.Add(rectangle);
                    BlockTitle.Text = "Rectangle";
                }
                else if (obj.Geometry is Mesh mesh)
                {
                    var middle = new EtoMeshBrick(new List<Mesh>() { mesh }, obj.Id);
                    masterLayout.Rows.Add(middle);

                    BlockTitle.Text = "Mesh";
                }
                else if (IsExtrusion(obj, out Extrusion ext))
                {
                    // Cylinder detection uses the document's absolute tolerance, the same
                    // tolerance ExtIsBox uses.
                    if (ext.IsCylinder(SoltavexApePlugIn.Doc.ModelAbsoluteTolerance))
                    {
                        var middle = new EtoExtrusionCylinderBrick(new List<Extrusion>() { ext }, obj.Id);
                        masterLayout.Rows.Add(middle);

                        BlockTitle.Text = "Cylinder";
                    }
                    else
                    {
                        var middle = new EtoExtrusionBrick(new List<Extrusion>() { ext }, obj.Id);
                        masterLayout.Rows.Add(middle);

                        BlockTitle.Text = "Extrusion";
                    }
                }
            }
            // Keeps the type title so a named object reads as name plus type, for example "Wall
            // (Box)".
            var holdString = BlockTitle.Text;
            if (obj.Name != null)
                BlockTitle.Text = obj.Name + " (" + holdString + ")";
            // The trailing null row takes the spare height and keeps the brick at the top, as in
            // the no-selection table.
            masterLayout.Rows.Add(null);

            Content = masterLayout;
        }

        private bool CheckPolyline(RhinoObject obj, out Polyline pline)
        {
            pline = null;

            // A closed polyline that CheckRectangle accepts is refused here, so rectangles reach
            // the rectangle branch instead of being shown as polylines.
            if (CheckRectangle(obj, out _))
            {
                return false;
            }

            // The single | evaluates both sides, so TryGetPolyline always runs and fills pline
            // before the count test; more than two points are needed, which leaves two-point lines
            // to the line branches.
            if (obj.Geometry is Curve curve && (curve.TryGetPolyline(out pline) | obj.Geometry is PolylineCurve) && pline.Count() > 2)
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Accepts only a closed PolylineCurve whose polyline gives a valid Rectangle3d and passes
        /// the rounding test below; every failure, including exceptions, returns false with a
        /// default rectangle.
        /// </summary>
        private bool CheckRectangle(RhinoObject obj, out Rectangle3d rectangle3D)
        {
            bool itsGood = false;
            rectangle3D = new Rectangle3d();

            PolylineCurve pCurve = null;
            try
            {
                pCurve = obj.Geometry as PolylineCurve;
            }
            catch { }

            try
            {
                if (pCurve != null && pCurve.IsClosed && pCurve.TryGetPolyline(out Polyline ply))
                {
                    Rectangle3d recFromPoly = new Rectangle3d();

                    try
                    {
                        recFromPoly = Rectangle3d.CreateFromPolyline(ply);
                    }
                    catch { }
                    if (recFromPoly.IsValid)
                    {

                        // The second call is made only to get the two out values used by the test
                        // below.
                        recFromPoly = Rectangle3d.CreateFromPolyline(ply, out var minEdge, out var maxEdge);

                        // The two values are added and rounded to the nearest whole number. A sum
                        // of 0.3 + 0.1 rounds to 0 and is accepted; 0.4 + 0.2 = 0.6 rounds to 1
                        // and is rejected. Math.Round rounds midpoints to even by default, so 0.5
                        // also rounds to 0.
                        if (Math.Round(minEdge + maxEdge) == 0) //checks if its a rectangle
                        {
                            rectangle3D = recFromPoly;
                            itsGood = true;
                        }

                    }
                }

            }
            catch
            {

            }

            return itsGood;
        }

        /// <summary>
        /// True only when the extrusion has more than one profile and profiles 0 and 1 are both
        /// circles.
        /// </summary>
        private bool IsTube(Extrusion ext)
        {
            bool itIsATube = false;

            if (ext.ProfileCount > 1)
            {
                if (ext.Profile3d(0, 0).IsCircle() && ext.Profile3d(1, 0).IsCircle())
                {
                    itIsATube = true;
                }
            }

            return itIsATube;
        }

        /// <summary>
        /// Returns the extrusion only when it is mitered at neither end and is not a box; otherwise
        /// ext stays a new empty Extrusion and the result is false.
        /// </summary>
        private bool IsExtrusion(RhinoObject obj, out Extrusion ext)
        {
            bool itWorked = false;
            ext = new Extrusion();
            Extrusion extrusion = null;
            try
            {
                extrusion = obj.Geometry as Extrusion;
            }
            catch
            {

            }
            try
            {


                if (obj.Geometry is Extrusion && !extrusion.IsMiteredAtEnd && !extrusion.IsMiteredAtStart && !ExtIsBox(obj))
                {
                    ext = extrusion;
                    itWorked = true;
                }
            }
            catch
            {

            }

            return itWorked;
        }
        /// <summary>
        /// Returns false for any non-extrusion; otherwise the box test uses the document's absolute
        /// tolerance.
        /// </summary>
        public bool ExtIsBox(RhinoObject obj)
        {
            bool correctType = false;
            Extrusion ext = obj.Geometry as Extrusion;
            if (ext != null)
            {
                return ext.IsBox(SoltavexApePlugIn.Doc.ModelAbsoluteTolerance);
            }
            return correctType;
        }
        /// <summary>
        /// Treats a closed, planar curve that yields a polyline as rectangle-like when edge 1 to 2
        /// equals edge 0 to 3 exactly. It reads points 0 to 3, so the polyline needs at least four
        /// points.
        /// </summary>
        public bool CurveIsRect(RhinoObject obj)
        {
            bool correctType = false;
            var curve = obj.Geometry as Curve;
            if (curve != null)
            {
                correctType = true;
                // Each test runs only if the one before it passed, so an open curve stops at
                // IsClosed and an open or non-planar curve never reaches the polyline step.
                if (correctType)
                    correctType = curve.IsClosed;
                if (correctType)
                    correctType = curve.IsPlanar();
                if (correctType)
                {
                    if (curve.TryGetPolyline(out Polyline pln))
                    {
                        //now do point checks
                        var pointsOfRect = pln.ToArray();
                        if (pointsOfRect[1].DistanceTo(pointsOfRect[2]) != pointsOfRect[0].DistanceTo(pointsOfRect[3]))
                            correctType = false;

                    }
                    else
                        correctType = false;
                }
            }
            return correctType;
        }

    }
}
