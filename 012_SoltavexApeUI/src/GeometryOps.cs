/*
 * Collects geometry from the user through Rhino's interactive getters and returns it as object
 * references, single values or lists, shaped as inputs for RhinoInside. Most methods set up a
 * GetObject, GetPoint, GetLine or RhinoGet prompt and run it once, or in a loop until the user
 * cancels or enters nothing. When nothing usable comes back they log one of the two shared static
 * messages through Serilog and return null, or Circle.Unset where the return type is a struct. The
 * list getters gather each successful result and turn an empty gathering into null. Two helpers
 * stand apart: one parses comma-separated strings into points or vectors, and one searches
 * face-derived planes for a smaller oriented bounding box of a Brep.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Serilog;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using static Soltavex.Ape.UI.GeometryOps;

namespace Soltavex.Ape.UI
{
    /// <summary>
    /// Holds only static members; the sole shared state is the two log messages below.
    /// </summary>
    public class GeometryOps
    {
        /// <summary>
        /// Logged when a prompt ends in Cancel or Nothing, or when a repeated getter gathers no
        /// values.
        /// </summary>
        static string noSelectionLog = "User did not select anything or cancelled command";
        /// <summary>
        /// Logged when a picked box is invalid or a rectangle yields fewer than two corners.
        /// </summary>
        static string notValidLog = "Geometry from command was not valid.";
 

        /// <summary>
        /// Get generic object using the Rhino.Input.Custom.GetObject class and supports various inputs.
        /// </summary>
        public static Rhino.DocObjects.ObjRef GetGenericObject (Rhino.DocObjects.ObjectType objectType)
        {
            // SubObjectSelect false limits picks to whole objects, AcceptNothing(false) keeps
            // Enter from counting as an answer, and GeometryFilter limits picks to the objectType
            // flags.
            GetObject getObjectInput = new GetObject();
            getObjectInput.SubObjectSelect = false;
            getObjectInput.AcceptNothing(false);
            getObjectInput.GeometryFilter = objectType;

            var result = getObjectInput.Get();
            var obj = getObjectInput.Object(0);

            // Cancel or Nothing gives null with a log entry; any other result returns the first
            // picked object.
            if (result == Rhino.Input.GetResult.Cancel || result == Rhino.Input.GetResult.Nothing)
            {
                Log.Information(noSelectionLog);
                return null;
            }

            return getObjectInput.Object(0);
        }

        /// <summary>
        /// The Get result is not checked here; the method hands back whatever Object(0) reports.
        /// inputGetCircle calls it with CircleFilter.
        /// </summary>
        public static Rhino.DocObjects.ObjRef inputGetObj (Rhino.Input.Custom.GetObjectGeometryFilter filter)
        {
            Rhino.Input.Custom.GetObject go = new Rhino.Input.Custom.GetObject();
            go.SubObjectSelect = false;
            go.AcceptNothing(false);
            go.SetCustomGeometryFilter(filter);
            go.Get();
            return go.Object(0);
        }

        /// <summary>
        /// Circle is a struct, so failure is reported as Circle.Unset instead of null, and callers
        /// must test for that value.
        /// </summary>
        public static Circle inputGetCircle ()
        {
            var objRef = inputGetObj(CircleFilter); 
            if (objRef == null || objRef.Geometry() == null)
            {
                return Circle.Unset;
            }

            Circle arcCircle;
            // The cast relies on the pick having passed CircleFilter, which admits only ArcCurve
            // geometry. A false return from TryGetCircle also yields Circle.Unset.
            var res = (objRef.Geometry() as ArcCurve).TryGetCircle(out arcCircle);
            if (!res)
            {
                return Circle.Unset;
            }

            return arcCircle;

        }

        /// <summary>
        /// Predicate that the picker calls for each candidate object. Only the geometry argument is
        /// consulted: anything that is not an ArcCurve is rejected, and so is an arc that does not
        /// close, such as a 180° arc.
        /// </summary>
        public static GetObjectGeometryFilter CircleFilter = new GetObjectGeometryFilter(
            (RhinoObject rhObj, GeometryBase g, ComponentIndex ci) =>
            {
                var arc = g as ArcCurve;
                if (arc == null)
                    return false;
            
                if(!arc.IsCompleteCircle)
                        return false;
            
                return true;
            }
            );

        /// <summary>
        /// Each string is split on commas and its first three parts are parsed with the invariant
        /// culture, so '.' is the decimal mark in every locale. For example, "1.5,2,3" becomes
        /// (1.5,2,3). A string with fewer than three parts, such as "1,2", is skipped without
        /// notice, parts after the third are ignored, and a non-numeric part makes double.Parse
        /// throw.
        /// </summary>
        public static List<Point3d> stringToPts (List<string> strings)
        {
            List<Point3d> pts = new List<Point3d>();
            foreach(var str in strings)
            {
                var part = str.Split(',');
                if(part.Length > 2)
                {
                    var x = double.Parse(part[0], CultureInfo.InvariantCulture);
                    var y = double.Parse(part[1], CultureInfo.InvariantCulture);
                    var z = double.Parse(part[2], CultureInfo.InvariantCulture);

                    var pt = new Point3d(x, y, z);
                    pts.Add(pt);
                }
            }

            return pts;
        }

        /// <summary>
        /// Uses the same splitting and parsing rules as stringToPts, but produces vectors instead
        /// of points.
        /// </summary>
        public static List<Vector3d> stringToVectors(List<string> strings)
        {
            List<Vector3d> vecs = new List<Vector3d>();
            foreach (var str in strings)
            {
                var part = str.Split(',');
                if (part.Length > 2)
                {
                    var x = double.Parse(part[0], CultureInfo.InvariantCulture);
                    var y = double.Parse(part[1], CultureInfo.InvariantCulture);
                    var z = double.Parse(part[2], CultureInfo.InvariantCulture);

                    vecs.Add(new Vector3d(x,y,z));
                }
            }

            return vecs;
        }

        /// <summary>
        /// GHInputGetRectangle turns these names into option strings.
        /// </summary>
        public enum GetRectanglePrompts
        {
            Corner,
            ThreePoint,
            Vertical,
            Center
        }


        /// <summary>
        /// Generic RhinoInside input based on document's active object
        /// </summary>
        public static ObjRef GHElementGetObj(Rhino.DocObjects.ObjectType objectType)
        {

            // Same prompt setup and outcome as GetGenericObject: null after Cancel or Nothing,
            // otherwise the first picked object.
            GetObject getObjectInput = new GetObject();
            getObjectInput.SubObjectSelect = false;
            getObjectInput.AcceptNothing(false);
            getObjectInput.GeometryFilter = objectType;

            var result = getObjectInput.Get();
            var obj = getObjectInput.Object(0);

            if (result == Rhino.Input.GetResult.Cancel || result == Rhino.Input.GetResult.Nothing)
            {
                Log.Information(noSelectionLog);
                return null; 
            }

            return getObjectInput.Object(0); 
        }

        /// <summary>
        /// One prompt either takes a point directly or switches mode through the option list. The
        /// success flag is true only when a non-null list is returned.
        /// </summary>
        public static List<Point3d> GHOptionsGetPoint(Point3d defaultPoint, out bool success)
        {
            Point3d pt;
            List<Point3d> pts = new List<Point3d>();
            int option = 1;
            success = false;

            GetPoint gp = new GetPoint();
            // AcceptNothing(true) lets Enter end the prompt with Nothing, which the coordinate
            // branch then treats as no selection.
            gp.AcceptNothing(true);
            gp.PermitObjectSnap(true);
            gp.SetDefaultPoint(defaultPoint);
            gp.SetCommandPrompt("Choose point selection option");

            var commandOptions = new string[] { "Point", "Coordinates" };
            // The third argument makes Coordinates, index 1, the starting entry, so a direct click
            // without touching the option stays in coordinate mode.
            gp.AddOptionList("SelectionOption", commandOptions, 1);

            var getResult = gp.Get();
            if (getResult == Rhino.Input.GetResult.Option)
            {
                // The mode changes only when the user picks the option; a picked point leaves
                // option at 1.
                option = gp.Option().CurrentListOptionIndex;
            }

            //Select Point
            if (option == 0)
            {
                // Clears the current selection before asking for a point object; the false
                // argument in the next call means preselected objects are not used either.
                RhinoDoc.ActiveDoc.Objects.UnselectAll();


                ObjRef or;
                var r = RhinoGet.GetOneObject("Select point", false, ObjectType.Point, out or);
                if (r != Rhino.Commands.Result.Success)
                {
                    Log.Information(noSelectionLog);
                    success = false;
                    return null;
                }

                // The chosen point object's location is echoed to the command line and becomes the
                // only element of the result.
                Rhino.Geometry.Point pt_ = or.Point();
                RhinoApp.WriteLine("Point: x:{0}, y:{1}, z:{2}", pt_.Location.X, pt_.Location.Y, pt_.Location.Z);

                success = true;

                return new List<Point3d> { pt_.Location };

            }


            //Select Coordinate
            else if (option == 1)
            {
                // This is only reached in coordinate mode. If the option was chosen, the point is
                // asked for again before the result is checked.
                if (getResult == Rhino.Input.GetResult.Option)
                {
                    getResult = gp.Get();
                }
                // A second Option result means the user toggled again instead of picking, so it is
                // handled like a cancel.
                if (getResult == Rhino.Input.GetResult.Cancel || getResult == Rhino.Input.GetResult.Nothing || getResult == Rhino.Input.GetResult.Option)
                {
                    Log.Information(noSelectionLog);
                    success = false;
                    return null;
                }

                // Reads the location picked by the most recent Get.
                pt = gp.Point();

                pts = new List<Point3d> { pt };
                success = true;
            }

            // The option list has only two entries, so execution reaches here only from the
            // coordinate branch, holding one point.
            return pts;

        }

        /// <summary>
        /// Single point with no mode choice. Esc or Enter gives null and success false; otherwise
        /// the result is a one-element list.
        /// </summary>
        public static List<Point3d> GHInputGetPoint (Point3d defaultPoint, out bool success)
        {
            Point3d pt;

            GetPoint gp = new GetPoint();
            gp.AcceptNothing(true);
            gp.PermitObjectSnap(true);
            gp.SetDefaultPoint(defaultPoint);

            var getResult = gp.Get();

            if (getResult == Rhino.Input.GetResult.Cancel || getResult == Rhino.Input.GetResult.Nothing)
            {
                Log.Information(noSelectionLog);
                success = false;
                return null;
            }

            pt = gp.Point();

            List<Point3d> pts = new List<Point3d>();
            pts.Add(pt);
            success = true;
            return pts;

        }

        /// <summary>
        /// Get multiple points without using Eto Form.
        /// </summary>
        public static List<Point3d> GHGetMultiplePoint() 
        {
            // Starts in Point mode, matching the initial list index 0 set below.
            int option = 0;

            List<Point3d> pts = new List<Point3d>();

            GetObject gobj = new GetObject();
            gobj.SetCommandPrompt("Choose point selection option");
            var commandOptions = new string[] { "Point", "Coordinates" };

            gobj.SubObjectSelect = false;
            gobj.AcceptNothing(true);
            gobj.GeometryFilter = ObjectType.Point;

            gobj.AddOptionList("SelectionOption", commandOptions, 0);
            // GetMultiple(0, 0) lets the user pick any number of point objects and finish with
            // Enter.
            var getResult = gobj.GetMultiple(0, 0);
            if (getResult == Rhino.Input.GetResult.Option)
            {
                option = gobj.Option().CurrentListOptionIndex;
            }

            //Select Point
            if(option == 0)
            {
                pts = new List<Point3d>();
                // A command result other than Success, such as after Esc, gives null instead of an
                // empty list.
                if (gobj.CommandResult() != Rhino.Commands.Result.Success)
                    return null;

                foreach (var point in gobj.Objects())
                {

                    Rhino.Geometry.Point pt_ = point.Point();
                    RhinoApp.WriteLine("Point: x:{0}, y:{1}, z:{2}", pt_.Location.X, pt_.Location.Y, pt_.Location.Z);

                    pts.Add(pt_.Location);
                }

            }


            //Select Coordinate
            else if (option == 1)
            {

                // Coordinate mode takes free points one at a time until the user ends the prompt.
                GetPoint getPoint = new GetPoint();
                getPoint.SetCommandPrompt("Select point");
                getPoint.AcceptNothing(true);
                getPoint.Get(); 

                if (getPoint.CommandResult() != Rhino.Commands.Result.Success)
                    return null;

                // The Get before the loop returns null on an immediate cancel, so this branch
                // returns at least one point. Each pass stores the last point and then prompts
                // again.
                while (getPoint.CommandResult() == Rhino.Commands.Result.Success)
                {

                    Rhino.Geometry.Point3d pt_ = getPoint.Point();
                    RhinoApp.WriteLine("Point: x:{0}, y:{1}, z:{2}. Press ESC when done", pt_.X, pt_.Y, pt_.Z);

                    pts.Add(pt_);
                    getPoint.Get(); 
                }
            }

            return pts;

        }

        /// <summary>
        /// Returns the vertices of the drawn polyline in drawing order; Cancel or Nothing gives
        /// null.
        /// </summary>
        public static List<Point3d> GetPolylinePts()
        {
            Rhino.Geometry.Polyline polyline;
            var getPolyline = new GetPolyline();
            var result = getPolyline.Get(out polyline);

            if(result == Rhino.Commands.Result.Cancel || result == Rhino.Commands.Result.Nothing)
            {
                Log.Information(noSelectionLog);
                return null;
            }

            return polyline.ToArray().ToList(); 
        }

        /// <summary>
        /// The GetMultiple result is not consulted; the list holds whatever Objects() reports, so
        /// an empty list can come back here where other getters return null.
        /// </summary>
        public static List<ObjRef> GHGetMultipleObjects (Rhino.DocObjects.ObjectType objectType)
        {
            var pts = new List<ObjRef>(); 

            GetObject getObject = new GetObject();
            getObject.SubObjectSelect = false;
            getObject.AcceptNothing(true);
            getObject.GeometryFilter = objectType;
            getObject.GetMultiple(0, 0);

            foreach (var obj in getObject.Objects())
            {
                pts.Add(obj); 
            }

            return pts; 
        }
        /// <summary>
        /// A zero-length line, for example from an abandoned prompt, triggers one message and one
        /// retry. The retried line is returned whatever its length.
        /// </summary>
        public static List<Line> GHInputGetLine(GetLineMode getLineMode)
        {
            GetLine getLine = new GetLine();
            getLine.GetLineMode = getLineMode;
            getLine.Get(out Line line);

            if (line.Length == 0)
            {
                RhinoApp.WriteLine(PromptMessages.brickGetLine); 
                getLine.Get(out line);  
            }

            return new List<Line> { line };

        }

        /// <summary>
        /// The GetPlane result is not checked, so the list always holds one plane.
        /// </summary>
        public static List<Plane> GHInputGetPlane ()
        {
            Plane plane;
            RhinoGet.GetPlane(out plane);
            return new List<Plane> { plane };
        }

        /// <summary>
        /// Asks for three clicks: an origin, a point on the X axis and a point toward Y. Red X and
        /// green Y preview lines are drawn through a temporary display, which is cleared and
        /// disposed on every exit path.
        /// </summary>
        public static List<Plane> ApeGetPlane()
        {
            var planes = new List<Plane>(); 
            var promptList = new List<string> { "Select Plane Origin", "Select X-Axis", "Select Y-Axis" };
            var alpha = 4;  
            var axisLength = 20;

            var display = new CustomDisplay(true);  


            var pts = new List<Point3d>();
            var plane = Plane.WorldXY;
            Line xAxisLine = new Line();
            Line yAxisLine = new Line();

            // Each pass clears the old preview, prompts, updates the axis lines, redraws, and only
            // then records the point, so pts[0] already exists when i is 1 or 2.
            for (var i = 0; i < 3; i++)
            {
                display.Clear(); 

                var p = new Point3d();
                if (RhinoGet.GetPoint(promptList[i], false, out p) != Rhino.Commands.Result.Success)
                {
                    Log.Information(noSelectionLog);
                    display.Clear();
                    display.Dispose();
                    return null;
                }


                //Setting the plane 
                if (i == 0)
                {
                    // The first click places both axis lines on world X and Y, cut to 20 units.
                    // For example, an origin at (5,0,0) gives an X line from (5,0,0) to (25,0,0).
                    plane.Origin = p;
                    xAxisLine = new Line(plane.Origin, plane.XAxis);
                    xAxisLine.Length = axisLength;

                    yAxisLine = new Line(plane.Origin, plane.YAxis);
                    yAxisLine.Length = axisLength; 
                }
                else if (i == 1)
                {
                    // The second click moves the X line's end to the picked point, and the preview
                    // plane is rebuilt from the origin and both line directions.
                    xAxisLine.To = p;
                    plane = new Plane(pts[0], xAxisLine.Direction, yAxisLine.Direction);
                }
                else if (i == 2)
                {
                    // The third click does the same for the Y line, so the preview follows all
                    // three picks.
                    yAxisLine.To = p;
                    plane = new Plane(pts[0], xAxisLine.Direction, yAxisLine.Direction);
                }

                display.AddLine(xAxisLine, Color.Red, alpha);
                display.AddLine(yAxisLine, Color.Green, alpha);
                RhinoDoc.ActiveDoc.Views.Redraw();
                pts.Add(p);
            }

            // The returned plane comes from the three picked points, origin, X point and Y point,
            // not from the preview plane.
            Plane plane_ = new Plane(pts[0], pts[1], pts[2]);
            planes.Add(plane_); 

            display.Clear();
            display.Dispose(); 


            return planes;

        }

        /// <summary>
        /// Draws a three-point rectangle and builds a plane from its first three corners. On
        /// failure the list still holds one default Plane, so callers must check success rather
        /// than the list count.
        /// </summary>
        public static List<Plane> GetRectanglePlane (out bool success)
        {
            var planes = new List<Plane>();
            // Point3d.Unset means no preset first corner, and the empty list adds no command
            // options.
            var getRectangle = RhinoGet.GetRectangle(GetBoxMode.ThreePoint, Point3d.Unset, new List<string>(), out Point3d[] pts); 
            Plane plane_ = new Plane(); 
            if(getRectangle == Rhino.Commands.Result.Success)
            {
                plane_ = new Plane(pts[0], pts[1], pts[2]);
                success = true; 
            } else
            {
                success = false; 
            }

            return new List<Plane> { plane_ };

        }

        /// <summary>
        /// RhinoInside input based on a line picked by the user. Input is not validated. User must do so. 
        /// </summary>
        /// <returns>Vector of the line</returns>
        public static List<Vector3d> GHInputGetVector ()
        {
            // Returns the drawn line as a vector: its unit tangent scaled by its length equals To
            // minus From. For example, (0,0,0) to (3,4,0) gives (0.6,0.8,0) × 5 = (3,4,0).
            RhinoGet.GetLine(out Line line);
            var vector = line.UnitTangent;
            vector = Vector3d.Multiply(line.Length, vector);
            return new List<Vector3d> { vector };

        }

        public static List<Box> GHInputGetBox ()
        {
            // The box's IsValid check stands in for checking the getter's result.
            RhinoGet.GetBox(out Box box);
            if (box.IsValid)
            {
                return new List<Box> { box };
            }
            else
            {
                Log.Information(notValidLog); 
                return null; 
            }

        }

        /// <summary>
        /// RhinoInside input based on a rectangle picked by the user.
        /// </summary>
        /// <returns>Rectangle 3d, or null if no rectangle was picked</returns>
        public static List<Rectangle3d> GHInputGetRectangle()
        {
            var options = new List<string>();
            options.Add(GetRectanglePrompts.Corner.ToString());
            options.Add(GetRectanglePrompts.ThreePoint.ToString());
            options.Add(GetRectanglePrompts.Vertical.ToString());
            options.Add(GetRectanglePrompts.Center.ToString());

            // At least two corners are needed before Rectangle3d.CreateFromPolyline builds the
            // rectangle; otherwise the method logs and returns null.
            RhinoGet.GetRectangle(out Point3d[] pts);
            Rectangle3d rectangle;

            if (pts != null && pts.Length > 1)
            {
                rectangle = Rectangle3d.CreateFromPolyline(pts);
                return new List<Rectangle3d> { rectangle };
            }
            else
            {
                Log.Information(notValidLog);
                return null; 
            }


        }

        /// <summary>
        /// Repeats line prompts until Cancel or Nothing. Only Success adds a vector, and any other
        /// result simply prompts again. No vectors at all gives null.
        /// </summary>
        public static List<Vector3d> GHGetVectorList ()
        {
            List<Vector3d> vectors = new List<Vector3d>();
            Result result;
            do
            {
                result = RhinoGet.GetLine(out Line line);
                var vector = line.UnitTangent;
                vector = Vector3d.Multiply(line.Length, vector);
                if (result == Rhino.Commands.Result.Success)
                    vectors.Add(vector); 
            } while (result != Rhino.Commands.Result.Cancel && result != Rhino.Commands.Result.Nothing);


            if(vectors.Count == 0)
            {
                Log.Information(noSelectionLog);
                vectors = null;
            }

            return vectors; 
        }

        /// <summary>
        /// Follows the same loop as GHGetVectorList but keeps the lines themselves.
        /// </summary>
        public static List<Line> GHGetLineList ()
        {
            List<Line> lines = new List<Line>();
            Result result;
            do
            {
                result = RhinoGet.GetLine(out Line line);
                if (result == Rhino.Commands.Result.Success)
                    lines.Add(line);
            } while (result != Rhino.Commands.Result.Cancel && result != Rhino.Commands.Result.Nothing);

            if (lines.Count == 0)
            {
                Log.Information(noSelectionLog);
                lines = null;
            }

            return lines; 

        }

        /// <summary>
        /// Gathers planes with the same loop rules; an empty gathering gives null.
        /// </summary>
        public static List<Plane> GHGetPlaneList ()
        {
            List<Plane> planes = new List<Plane>();
            Result result;
            do
            {
                result = RhinoGet.GetPlane(out Plane plane);
                if (result == Rhino.Commands.Result.Success)
                    planes.Add(plane);
            } while (result != Rhino.Commands.Result.Cancel && result != Rhino.Commands.Result.Nothing);

            if(planes.Count == 0)
            {
                Log.Information(noSelectionLog);
                planes = null;
            }

            return planes; 
            
        }
       

        /// <summary>
        /// Gathers boxes with the same loop rules; boxes are added without a validity check.
        /// </summary>
        public static List<Box> GHGetBoxList ()
        {
            List<Box> boxes = new List<Box>();
            Result result;

            do
            {
                result = RhinoGet.GetBox(out Box box);
                if (result == Rhino.Commands.Result.Success)
                    boxes.Add(box);

            } while (result != Rhino.Commands.Result.Cancel && result != Rhino.Commands.Result.Nothing);

            if(boxes.Count == 0)
            {
                Log.Information(noSelectionLog);
                boxes = null;
            }

            return boxes; 

        }

        /// <summary>
        /// A rectangle is added whenever a corner array comes back, whatever the result code. The
        /// loop still ends only on Cancel or Nothing.
        /// </summary>
        public static List<Rectangle3d> GHGetRectangleList()
        {
            List<Rectangle3d> rectangles = new List<Rectangle3d>();
            Result result;

            do
            {
                result = RhinoGet.GetRectangle(out Point3d[] pts);
                if (pts != null)
                {
                    var rectangle = Rectangle3d.CreateFromPolyline(pts);
                    rectangles.Add(rectangle);
                }

            } while (result != Rhino.Commands.Result.Cancel && result != Rhino.Commands.Result.Nothing);

            if (rectangles.Count == 0)
            {
                Log.Information(noSelectionLog);
                rectangles = null;
            }

            return rectangles;

        }

        /// <summary>
        /// Starts from the accurate world-aligned box, then for each face measures the Brep in a
        /// plane taken from that face and keeps whichever box has the least volume. The result is
        /// the smallest box among the orientations tried, which are not all possible ones.
        /// </summary>
        public static Box TryGetMinimalBoundingBox (Brep brep)
        {
            Box brepBox = new Box(brep.GetBoundingBox(true));

            foreach(var face in brep.Faces.ToList())
            {
                if (face.UnderlyingSurface().IsPlanar() == true)
                {
                    // A planar face supplies its own surface plane as the box orientation.
                    face.UnderlyingSurface().TryGetPlane(out Plane plane);
                    brep.GetBoundingBox(plane, out Box faceOrientBox); 

                    if(faceOrientBox.Volume < brepBox.Volume)
                    {
                        brepBox = faceOrientBox; 
                    }

                }
                else
                {
                    // A non-planar face instead takes its orientation from corners on its outer
                    // boundary curve.
                    var edgeNurbs = face.OuterLoop.To3dCurve();

                    var t1 = edgeNurbs.Domain.Min;
                    var t2 = edgeNurbs.Domain.Max;

                    List<Point3d> pointInflections = new List<Point3d>();

                    var success = true;
                    while (success)
                    {
                        // Finds the next break in tangent continuity within (t1, t2]. Each hit
                        // moves t1 forward so the search advances, and the loop stops once no
                        // break is found.
                        success = edgeNurbs.GetNextDiscontinuity(Continuity.G1_continuous, t1, t2, out double t3);
                        if (RhinoMath.IsValidDouble(t3))
                        {
                            if (success)
                            {
                                t1 = t3;
                                pointInflections.Add(edgeNurbs.PointAt(t3));
                            }
                        }
                        else
                        {
                            t3 = 0;
                        }

                    }

                    // An outer boundary with no break leaves the list empty, and the loop below
                    // then tries no plane.
                    var startPt = pointInflections.FirstOrDefault();
                    Plane facePlane;

                    // Each pass builds a plane from a break point, the one before it and the one
                    // after. The first pass uses points 1, 0 and 2, and the next uses 2, 1 and 3.
                    // Fewer than three breaks means no passes.
                    for (int i = 1; i < pointInflections.Count - 1; i++)
                    {
                        var point1 = pointInflections[i];
                        var point2 = startPt;
                        var point3 = pointInflections[i + 1];

                        facePlane = new Plane(point1, point2, point3);

                        // Collinear break points give an invalid plane, which is skipped.
                        if (facePlane.IsValid == true)
                        {
                            brep.GetBoundingBox(facePlane, out Box faceOrientBox);

                            if (faceOrientBox.Volume < brepBox.Volume)
                            {
                                brepBox = faceOrientBox;
                            }

                        }

                        startPt = point1;
                    }




                }
            }
            // If no candidate was smaller, this is still the world-aligned box from the start.
            return brepBox; 
        }


    }
}
