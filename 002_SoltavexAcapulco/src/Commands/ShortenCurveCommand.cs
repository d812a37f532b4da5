/*
 * Shortens each selected curve at its start and end using one of three styles: a length measured
 * along the curve, a sphere around each end point, or a plane pushed in along the end tangent.
 * RunCommand collects the curves and builds command-line options seeded from saved settings. It
 * then sends every curve through Switcher, which opens closed curves when allowed and dispatches
 * to the style method. Each style method returns the kept middle and the cut-off pieces, and flags
 * overlapping cuts as an error. A display conduit previews this and is rebuilt whenever an option
 * changes; Enter commits the replacements and saves the options.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;

namespace Soltavex.Acapulco.Commands
{
    /// <summary>
    /// Rhino command that registers as acShortenCurves; all of its work happens inside RunCommand,
    /// and the static helpers it calls hold no state.
    /// </summary>
    public class ShortenCurveCommand : Rhino.Commands.Command
    {
        /// <summary>
        /// Holds the most recently constructed command so that Instance can hand it out; the
        /// constructor assigns it.
        /// </summary>
        private static ShortenCurveCommand _instance;
        /// <summary>
        /// Keys under which Settings keeps each option between runs. The same keys are read in
        /// PrepareConfiguration and RunCommand and written back after a commit.
        /// </summary>
        private readonly string keyAtStart = "acShortenCurveCommand_AtStart";
        private readonly string keyAtEnd = "acShortenCurve_AtEnd";

        private readonly string keyKeepCuts = "acShortenCurve_KeepCuts";

        private readonly string keyClosedCurves = "acShortenCurve_ClosedCurves";

        private readonly string keyShortenStyle = "acShortenCurve_ShortenStyle";

        public ShortenCurveCommand()
        {
            _instance = this;
        }

        public static ShortenCurveCommand Instance => _instance;

        public override string EnglishName => "acShortenCurves";


        //My extra settings for visible display
        public class DisplaySettings
        {
            /// <summary>
            /// Colours for the preview: start pieces, end pieces, and curves whose cuts would
            /// overlap.
            /// </summary>
            public Color colStart { get; } = Color.Blue;
            public Color colEnd { get; } = Color.Green;
            public Color colWarning { get; } = Color.Red;



            /// <summary>
            /// crvThick is the preview curve thickness. ptRadius sets the preview point size and
            /// the warning text size and offset.
            /// </summary>
            public int crvThick { get; } = 4;

            public int ptRadius { get; } = 8;

            public PointStyle ptStyle { get; } = PointStyle.RoundSimple;

            public ObjectAttributes warnDot { get; }

        }




        //Work Units utility
        public static class WorkUnits
        {
            //Identify the units to work in
            public static UnitSystem unitSystem = RhinoDoc.ActiveDoc.ModelUnitSystem;

            //Calculate the conversion factor
            public static double converstionFactor = RhinoMath.UnitScale(UnitSystem.Millimeters, unitSystem);

            /// <summary>
            /// Static fields are initialized once, when WorkUnits is first used, from the active
            /// document's unit system. The default is 10 mm expressed in model units; in a metre
            /// model, UnitScale gives 0.001, so the default is 0.01.
            /// </summary>
            public static double DefaultStartValue = 10 * converstionFactor;
            public static double DefaultEndValue = 10 * converstionFactor;
        }


        //Possible ShortenCurveStyles
        public enum ShortenCurveStyle
        {
            /// <summary>
            /// Selectable shortening styles. The Style option lists these names, and Switcher and
            /// ErrorMessage branch on them.
            /// </summary>
            [Description("AlongCurve")]
            AlongCurve,
            [Description("Sphere")]
            Sphere,
            [Description("TangentDirection")]
            TangentDirection
        }




        //Rhino Command
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Only the colours and sizes of this instance are used, to style the preview.
            DisplaySettings displaySettings = new DisplaySettings();

            // The conduit draws temporary preview geometry that is never part of the document. It
            // is cleared before every rebuild.
            var conduit = new Rhino.Display.CustomDisplay(true);

            //Get curves to trim
            var go = PrepareObjectSelection("Select curves to shorten");
            go.GeometryFilter = ObjectType.Curve;
            List<RhinoObject> selCurves = new List<RhinoObject>();
            GetResult gr;
            do
            {
                // Repeats while the getter reports an option and stops once objects come back. A
                // cancel returns its result directly. Any other result leaves selCurves empty, so
                // the count check below fails the command.
                gr = go.GetMultiple(0, 0);
                if (go.CommandResult() != Result.Success)
                {
                    return go.CommandResult();
                }
                if (gr == GetResult.Object)
                {
                    foreach (ObjRef oref in go.Objects())
                    {
                        selCurves.Add(oref.Object());
                    }
                    break;
                }
            }
            while (gr == GetResult.Option);

            if (selCurves.Count < 1) { return Result.Failure; }

            //Command-line options
            var go2 = PrepareConfiguration(out OptionDouble atStartOption, out OptionDouble atEndOption, out OptionToggle keepCutsOption, out OptionToggle closedCurvesOption, out int optionIndexShortenStyle);


            //Variables
            double startVal = atStartOption.CurrentValue;
            double endVal = atEndOption.CurrentValue;
            // The style is read from settings rather than from the option list; the option list
            // only reports its current choice when the user picks it.
            ShortenCurveStyle style = Settings.GetEnumValue(keyShortenStyle, ShortenCurveStyle.AlongCurve);

            var resultCrvs = new List<Curve>();
            var startCrvEnds = new List<Curve>();
            var endCrvEnds = new List<Curve>();
            var sourceCurves = new List<RhinoObject>();



            //Curve generation
            var attrStart = new ObjectAttributes
            {
                ObjectColor = System.Drawing.Color.Blue,
                ColorSource = ObjectColorSource.ColorFromObject
            };


            var attrEnd = new ObjectAttributes
            {
                ObjectColor = System.Drawing.Color.Green,
                ColorSource = ObjectColorSource.ColorFromObject
            };



            conduit.Clear();




            // First preview pass with the starting option values. The loop below repeats the same
            // steps after every option change.
            foreach (RhinoObject selectedCurve in selCurves)
            {
                //Work with selCrv
                Tuple<Curve, Curve> cuts;
                var selCrv = selectedCurve.Geometry as Curve;
                var curveError = false;
                // A null result without an error means a closed curve was skipped, so neither the
                // result nor any cut is recorded.
                var result = Switcher(style, selCrv, startVal, endVal, closedCurvesOption.CurrentValue, out cuts, out curveError);


                // On error, the style methods return the curve unchanged. That whole curve is
                // drawn in the warning colour, and it is not replaced on commit.
                if (curveError)
                {
                    conduit.AddCurve(result, displaySettings.colWarning, displaySettings.crvThick);

                    if (result != null)
                    {
                        // Finds the parameter at half the arc length, so the labels sit at the
                        // curve's middle by length rather than by parameter.
                        result.LengthParameter(result.GetLength() / 2, out double midPoint);

                        //Add error message
                        var messageHalf1 = "Curve length: " + Math.Round(result.GetLength(), 2).ToString();
                        var tangent = result.TangentAt(midPoint);
                        var origin = result.PointAt(midPoint);
                        // The plane's X axis follows the curve tangent and its Y axis is world Z,
                        // so the text stands upright along the curve.
                        var errorPlane = new Plane(origin, tangent, Vector3d.ZAxis);
                        conduit.AddText(messageHalf1, errorPlane, displaySettings.ptRadius, displaySettings.colWarning);
                        var messageHalf2 = ErrorMessage(style);
                        // Moves the second line down by ptRadius along world Z, so it falls below
                        // the length label.
                        var transformer = Transform.Translation(Vector3d.Multiply(Vector3d.ZAxis, -displaySettings.ptRadius));
                        // Plane is a struct, so this is a copy; transforming it leaves errorPlane
                        // in place.
                        var errorPlane2 = errorPlane;
                        errorPlane2.Transform(transformer);
                        // ptRadius is an int, so the height uses integer division: 8 / 3 gives 2.
                        conduit.AddText(messageHalf2, errorPlane2, displaySettings.ptRadius / 3, displaySettings.colWarning);
                    }
                }
                else
                {
                    //Height the start
                    if (result != null)
                    {
                        // resultCrvs and sourceCurves are always added together, so index ii in
                        // one matches index ii in the other when the replacement is done.
                        resultCrvs.Add(result);
                        sourceCurves.Add(selectedCurve);
                    }
                    // Item1 is the removed start piece; its end point is where the kept curve now
                    // begins, so that point is marked.
                    if (cuts.Item1 != null)
                    {
                        conduit.AddCurve(cuts.Item1, displaySettings.colStart, displaySettings.crvThick);
                        conduit.AddPoint(cuts.Item1.PointAtEnd, displaySettings.colStart, displaySettings.ptStyle, displaySettings.ptRadius);
                        startCrvEnds.Add(cuts.Item1);
                    }

                    // Item2 is the removed end piece; its start point is where the kept curve now
                    // ends.
                    if (cuts.Item2 != null)
                    {
                        conduit.AddCurve(cuts.Item2, displaySettings.colEnd, displaySettings.crvThick);
                        conduit.AddPoint(cuts.Item2.PointAtStart, displaySettings.colEnd, displaySettings.ptStyle, displaySettings.ptRadius);
                        endCrvEnds.Add(cuts.Item2);
                    }
                }
            }



            // Redraw so the conduit's preview appears before the options prompt waits for input.
            RhinoDoc.ActiveDoc.Views.Redraw();

            //WHILE LOOP
            while (true)
            {
                GetResult go2res = go2.Get();
                // Cancelling here clears the preview and returns before any document change or
                // settings save.
                if (go2.CommandResult() != Result.Success)
                {
                    conduit.Clear();
                    return go2.CommandResult();
                }

                // AcceptNothing(true) lets Enter end the prompt with a successful non-option
                // result. That breaks the loop and commits the last preview.
                if (go2res != GetResult.Option)
                { break; }


                //Reset uigroups, so they are 
                //referring to the most recently created
                resultCrvs.Clear();
                // All four lists are rebuilt from scratch, so only the latest preview is
                // committed.
                startCrvEnds.Clear();
                endCrvEnds.Clear();
                sourceCurves.Clear();
                // Only the Style option needs manual reading; the double and toggle options were
                // registered by ref, so their CurrentValue already holds the new input.
                if (go2.OptionIndex() == optionIndexShortenStyle)
                {
                    style = go2.GetSelectedEnumValue<ShortenCurveStyle>();
                }
                startVal = atStartOption.CurrentValue;
                endVal = atEndOption.CurrentValue;


                conduit.Clear();


                // Repeats the first preview pass with the updated style, values and closed-curve
                // toggle. Any option pick triggers this, including KeepCuts, which does not change
                // the geometry.
                foreach (RhinoObject selectedCurve in selCurves)
                {
                    //Work with selCrv
                    Tuple<Curve, Curve> cuts;
                    var selCrv = selectedCurve.Geometry as Curve;
                    var curveError = false;
                    var result = Switcher(style, selCrv, startVal, endVal, closedCurvesOption.CurrentValue, out cuts, out curveError);

                    if (curveError)
                    {
                        conduit.AddCurve(result, displaySettings.colWarning, displaySettings.crvThick);

                        if (result != null)
                        {
                        result.LengthParameter(result.GetLength() / 2, out var midPoint);

                        //Add error message
                        var messageHalf1 = "Curve length: " + Math.Round(result.GetLength(), 2).ToString();
                        var tangent = result.TangentAt(midPoint);
                        var origin = result.PointAt(midPoint);
                        var errorPlane = new Plane(origin, tangent, Vector3d.ZAxis);
                        conduit.AddText(messageHalf1, errorPlane, displaySettings.ptRadius, displaySettings.colWarning);
                        var messageHalf2 = ErrorMessage(style);
                        var transformer = Transform.Translation(Vector3d.Multiply(Vector3d.ZAxis, -displaySettings.ptRadius));
                        var errorPlane2 = errorPlane;
                        errorPlane2.Transform(transformer);
                        conduit.AddText(messageHalf2, errorPlane2, displaySettings.ptRadius / 3, displaySettings.colWarning);
                        }
                    }
                    else
                    {
                        //Height the start
                        if (result != null)
                        {
                            resultCrvs.Add(result);
                            sourceCurves.Add(selectedCurve);
                        }
                        if (cuts.Item1 != null)
                        {
                            conduit.AddCurve(cuts.Item1, displaySettings.colStart, displaySettings.crvThick);
                            conduit.AddPoint(cuts.Item1.PointAtEnd, displaySettings.colStart, displaySettings.ptStyle, displaySettings.ptRadius);
                            startCrvEnds.Add(cuts.Item1);
                        }

                        if (cuts.Item2 != null)
                        {
                            conduit.AddCurve(cuts.Item2, displaySettings.colEnd, displaySettings.crvThick);
                            conduit.AddPoint(cuts.Item2.PointAtStart, displaySettings.colEnd, displaySettings.ptStyle, displaySettings.ptRadius);
                            endCrvEnds.Add(cuts.Item2);
                        }
                    }
                }



                // Show the rebuilt preview before prompting again.
                RhinoDoc.ActiveDoc.Views.Redraw();
            }






            //Add curves on success
            for (int ii = 0; ii < resultCrvs.Count; ii++)
            {
                // Swaps the geometry of each selected object for its shortened curve. Errored
                // curves and skipped closed curves were never listed, so they stay unchanged.
                RhinoObject relatedCrv = sourceCurves[ii];
                doc.Objects.Replace(relatedCrv.Id, resultCrvs[ii]);
            }

            // Cut pieces become new document objects only when KeepCuts is on; otherwise they
            // existed only in the preview.
            if (keepCutsOption.CurrentValue)
            {
                foreach (var item in startCrvEnds)
                {
                    doc.Objects.Add(item, attrStart);
                }
                foreach (var item in endCrvEnds)
                {
                    doc.Objects.Add(item, attrEnd);
                }

            }

            RhinoDoc.ActiveDoc.Views.Redraw();


            //Save commandline args
            if (go2.CommandResult() == Result.Success)
            {
                // The loop is left only after a successful result, so this save runs on every
                // commit and never on a cancel.
                Settings.SetDouble(keyAtStart, atStartOption.CurrentValue);
                Settings.SetDouble(keyAtEnd, atEndOption.CurrentValue);
                Settings.SetBool(keyKeepCuts, keepCutsOption.CurrentValue);
                Settings.SetBool(keyClosedCurves, closedCurvesOption.CurrentValue);
                Settings.SetEnumValue(keyShortenStyle, style);
            }





            // The conduit is disposed after the commit, and the final redraw removes its preview.
            conduit.Dispose();
            RhinoDoc.ActiveDoc.Views.Redraw();
            return Result.Success;
        }

        /// <summary>
        /// Picks whole curve objects only, and accepts curves that were already selected before the
        /// command started.
        /// </summary>
        private GetObject PrepareObjectSelection(string commandPrompt)
        {
            var go = new GetObject();
            go.SetCommandPrompt(commandPrompt);
            go.SubObjectSelect = false;
            go.AcceptNothing(false);
            go.GeometryFilter = ObjectType.Curve;
            go.EnablePreSelect(true, true);
            return go;
        }

        /// <summary>
        /// Seeds each option from its saved setting or from the millimetre-based default. The
        /// caller receives the option objects, whose CurrentValue tracks user input, and the Style
        /// option's index, which tells a Style pick apart from other options.
        /// </summary>
        private GetOption PrepareConfiguration(out OptionDouble atStartOption
            , out OptionDouble atEndOption
            , out OptionToggle keepCutsOption
            , out OptionToggle closedCurvesOption
            , out int optionIndexShortenStyle)
        {
            var go = new GetOption();
            go.SetCommandPrompt("Shorten options");
            go.AcceptNothing(true);

            //Add options
            var startValue = Settings.GetDouble(keyAtStart, WorkUnits.DefaultStartValue);
            atStartOption = new OptionDouble(startValue);
            go.AddOptionDouble("AtStart", ref atStartOption);

            var endValue = Settings.GetDouble(keyAtEnd, WorkUnits.DefaultEndValue);
            atEndOption = new OptionDouble(endValue);
            go.AddOptionDouble("AtEnd", ref atEndOption);

            var keepCuts = Settings.GetBool(keyKeepCuts, false);
            keepCutsOption = new OptionToggle(keepCuts, "Off", "On");
            go.AddOptionToggle("KeepCuts", ref keepCutsOption);

            var trimClosedCrvs = Settings.GetBool(keyClosedCurves, false);
            closedCurvesOption = new OptionToggle(trimClosedCrvs, "No", "Yes");
            go.AddOptionToggle("ShortenClosedCurves", ref closedCurvesOption);

            var selectedStyle = Settings.GetEnumValue(keyShortenStyle, ShortenCurveStyle.AlongCurve);
            optionIndexShortenStyle = go.AddOptionEnumList("Style", selectedStyle);
            return go;
        }

        private static Curve shortAlongCurve(Curve Target, double Start, double End, out Tuple<Curve, Curve> CrvEnds, out bool crvError)
        {
            // The total arc length is the limit that the start and end lengths together must not
            // exceed.
            var maxParameterRange = Target.GetLength();

            Curve resultCurve = Target;

            // Both pieces start as the full curve. On error they are returned that way and ignored
            // by RunCommand.
            Curve startEnd = Target;
            Curve endCrv = Target;

            crvError = false;

            // Example: for a curve of length 100, Start 10 with End 95 totals 105 and flags an
            // error. Start 10 with End 15 passes.
            if (Start + End > maxParameterRange)
            {
                crvError = true;

            }
            else
            {

                if (Start > 0)
                {
                    // Removes Start units of length from the start. The piece is built from the
                    // full curve by removing everything except the first Start units: with length
                    // 100 and Start 10, 90 is removed from the end.
                    resultCurve = resultCurve.Trim(CurveEnd.Start, Start);
                    startEnd = startEnd.Trim(CurveEnd.End, maxParameterRange - Start);
                }
                else
                {
                    startEnd = null;
                }


                // Trims the already-shortened curve, so End is measured from the original end.
                // Continuing the example, End 15 leaves a middle of 75, and the end piece drops
                // the first 85 of the full curve.
                if (End > 0)
                {
                    resultCurve = resultCurve.Trim(CurveEnd.End, End);
                    endCrv = endCrv.Trim(CurveEnd.Start, (maxParameterRange - End));
                }
                else
                {
                    endCrv = null;
                }
            }


            CrvEnds = new Tuple<Curve, Curve>(startEnd, endCrv);



            return resultCurve;

        }

        /// <summary>
        /// Cuts each end where the curve first meets a sphere centred on that end point. The radius
        /// is the Start or End value, so cuts follow straight-line distance rather than arc length.
        /// </summary>
        private static Curve shortSphere(Curve Target, double Start, double End, out Tuple<Curve, Curve> CrvEnds, out bool crvError)
        {
            var maxParameterRange = Target.GetLength();

            Curve resultCurve = Target;

            Curve startEnd = Target;
            Curve endCrv = Target;

            crvError = false;



            var CrvStart = Target.PointAtStart;
            var StartSph = new Sphere(CrvStart, Start);
            var StartBrep = StartSph.ToBrep();

            var CrvEnd = Target.PointAtEnd;
            var EndSph = new Sphere(CrvEnd, End);
            var EndBrep = EndSph.ToBrep();

            // These are the parameters at arc lengths 0 and the full length, which are the domain
            // ends used to measure the cut lengths.
            Target.LengthParameter(0, out double ParamStart);
            Target.LengthParameter(maxParameterRange, out double ParamEnd);

            double startSphereLength = 0;
            double endSphereLength = 0;


            if (Start > 0)
            {
                // The zero arguments are passed as the intersection tolerances. The sorted hits
                // put the first crossing of the start sphere at index 0.
                Rhino.Geometry.Intersect.Intersection.CurveBrep(resultCurve, StartBrep, 0, 0, out double[] intersections);
                //now let's sort the hit results
                var inputs = intersections.ToList();
                inputs.Sort();

                if (inputs.Count >= 1)
                {
                    var startInter = new Interval(ParamStart, inputs[0]);
                    startSphereLength = resultCurve.GetLength(startInter);
                }
                else
                {
                    // If the sphere misses the curve, its cut counts as the whole length. Together
                    // with any nonzero cut from the other end, that makes the overlap check fail.
                    startSphereLength = maxParameterRange;
                }


            }

            if (End > 0)
            {
                Rhino.Geometry.Intersect.Intersection.CurveBrep(resultCurve, EndBrep, 0, 0, out double[] intersections);
                //now let's sort the hit results
                var inputs = intersections.ToList();
                inputs.Sort();

                if (inputs.Count >= 1)
                {
                    // For the end sphere, the last crossing along the curve bounds the cut,
                    // measured from that hit to the end.
                    var endInter = new Interval(inputs[inputs.Count - 1], ParamEnd);
                    endSphereLength = resultCurve.GetLength(endInter);
                }
                else
                {
                    endSphereLength = maxParameterRange;
                }

            }


            // This tests the measured arc lengths of the two cuts, not the radii. A sharply curved
            // section can pass with large radii, or fail with small ones.
            if (startSphereLength + endSphereLength > maxParameterRange)
            {
                crvError = true;
            }
            else
            {


                if (Start > 0)
                {
                    // Intersects again, because the first pass only measured lengths. Splitting at
                    // the first hit gives the removed start piece at index 0 and the kept
                    // remainder at index 1.
                    Rhino.Geometry.Intersect.Intersection.CurveBrep(resultCurve, StartBrep, 0, 0, out double[] intersections);
                    var inputs = intersections.ToList();
                    inputs.Sort();
                    if (intersections.Length != 0)
                    {
                        var crvCuts = resultCurve.Split(inputs[0]);
                        resultCurve = crvCuts[1];
                        startEnd = crvCuts[0];

                    }

                }
                else
                {
                    startEnd = null;
                }


                if (End > 0)
                {
                    // This intersection runs against the curve that is already shortened at the
                    // start, so the hits come from the remaining part only.
                    Rhino.Geometry.Intersect.Intersection.CurveBrep(resultCurve, EndBrep, 0, 0, out double[] intersections);

                    var inputs = intersections.ToList();
                    inputs.Sort();
                    if (intersections.Length != 0)
                    {
                        var crvCuts = resultCurve.Split(inputs[inputs.Count - 1]);
                        resultCurve = crvCuts[0];
                        endCrv = crvCuts[1];
                    }
                }
                else
                {
                    endCrv = null;
                }
            }




            CrvEnds = new Tuple<Curve, Curve>(startEnd, endCrv);









            return resultCurve;

        }

        /// <summary>
        /// Cuts each end where the curve crosses a plane that is perpendicular to the curve at that
        /// end. The plane is moved inward along the end tangent by the Start or End distance. On a
        /// straight line of length 100, Start 10 and End 20 cut at lengths 10 and 80.
        /// </summary>
        private static Curve shortTangent(Curve Target, double Start, double End, out Tuple<Curve, Curve> CrvEnds, out bool crvError)
        {
            var maxParameterRange = Target.GetLength();

            Curve resultCurve = Target;

            Curve startEnd = Target;
            Curve endCrv = Target;

            crvError = false;

            // The start tangent already points into the curve. The end tangent is reversed so it
            // also points inward, which means both planes move toward the middle.
            var startTan = resultCurve.TangentAtStart;
            var endTan = resultCurve.TangentAtEnd;
            endTan.Reverse();

            startTan.Unitize();
            endTan.Unitize();


            resultCurve.LengthParameter(0, out double ParamStart);
            resultCurve.LengthParameter(maxParameterRange / 2, out double ParamMid);

            // The perpendicular frame's normal is the tangent, so the plane cuts straight across
            // the curve at that end.
            resultCurve.PerpendicularFrameAt(ParamStart, out Plane StartPlane);
            resultCurve.LengthParameter(maxParameterRange, out double ParamEnd);
            resultCurve.PerpendicularFrameAt(ParamEnd, out Plane EndPlane);

            StartPlane.Translate(Vector3d.Multiply(startTan, Start));
            EndPlane.Translate(Vector3d.Multiply(endTan, End));

            // If no hit is found, the cut stays at full length, which fails the overlap check
            // below.
            double startCurveLength = maxParameterRange;
            var startCurveFraction = ParamEnd;

            Rhino.Geometry.Intersect.CurveIntersections startPlaneIntersections = Rhino.Geometry.Intersect.Intersection.CurvePlane(resultCurve, StartPlane, 0);
            if (startPlaneIntersections != null)
            {
                //get the biggest point parameter
                foreach (var item in startPlaneIntersections)
                {
                    double pnParam = item.ParameterA;

                    var startOfStartCurve = new Interval(ParamStart, pnParam);

                    double tempLength = Target.GetLength(startOfStartCurve);

                    // Keeps the smallest-parameter crossing, which is the first place the moved
                    // start plane meets the curve, along with the arc length before it.
                    if (pnParam <= startCurveFraction)
                    {
                        startCurveLength = tempLength;
                        startCurveFraction = pnParam;
                    }
                }

            }

            double endCurveLength = maxParameterRange;
            var endCurveFraction = ParamStart;

            Rhino.Geometry.Intersect.CurveIntersections endPlaneIntersections = Rhino.Geometry.Intersect.Intersection.CurvePlane(resultCurve, EndPlane, 0);
            if (endPlaneIntersections != null)
            {
                //get the biggest point parameter
                foreach (var item in endPlaneIntersections)
                {
                    double pnParam = item.ParameterA;

                    var endOfEndCurve = new Interval(pnParam, ParamEnd);

                    double tempLength = Target.GetLength(endOfEndCurve);

                    // Keeps the largest-parameter crossing, which is the last meeting with the
                    // moved end plane, along with the arc length after it.
                    if (pnParam >= endCurveFraction)
                    {
                        endCurveLength = tempLength;
                        endCurveFraction = pnParam;
                    }
                }

            }



            // The start and end cuts must not overlap, measured as arc lengths on the original
            // curve.
            if (startCurveLength + endCurveLength > maxParameterRange)
            {
                crvError = true;
            }
            else
            {

                if (Start > 0 && resultCurve != null)
                {
                    // The kept curve runs from the start crossing to the end of the curve, and the
                    // start piece is the span before that crossing.
                    resultCurve = resultCurve.Trim(startCurveFraction, ParamEnd);
                    startEnd = startEnd.Trim(ParamStart, startCurveFraction);
                }
                else
                {
                    startEnd = null;
                }


                if (End > 0 && resultCurve != null)
                {
                    resultCurve = resultCurve.Trim(0.0, endCurveFraction);
                    // The end piece is the original span from the end crossing to the curve's end.
                    endCrv = endCrv.Trim(endCurveFraction, ParamEnd);
                }
                else
                {
                    endCrv = null;
                }
            }


            CrvEnds = new Tuple<Curve, Curve>(startEnd, endCrv);

            return resultCurve;

        }


        /// <summary>
        /// Opens closed curves when that is allowed, then calls the chosen style method and passes
        /// along its kept curve, cut pieces and error flag. A closed curve with Closed off returns
        /// null with no cuts and no error, so the caller leaves it alone.
        /// </summary>
        private static Curve Switcher(ShortenCurveStyle Style, Curve Target, double Start, double End, bool Closed, out Tuple<Curve, Curve> CrvEnds, out bool Error)
        {
            Tuple<Curve, Curve> endCrvs = new Tuple<Curve, Curve>(null, null);
            Curve result = Target;
            bool crvError = false;

            //conditional statement. If target is closed, but shortenClosed is false...
            if (result.IsClosed && Closed == false)
            {
                result = null;
            }
            else
            {
                if (result.IsClosed && Closed)
                {
                    //For closed curves, shorten it a bit first
                    double shorterValue = 0.01;
                    var targetLength = Target.GetLength();
                    var trimTo = targetLength - shorterValue;

                    Target.LengthParameter(trimTo, out double endOfTrim);

                    var trimDomain = new Interval(Target.Domain.Min, endOfTrim);

                    Target = Target.Trim(trimDomain);

                    // The amount already cut is subtracted from End, so the total removed at that
                    // end still matches the option. Closed length 50 with End 5 becomes a 49.99
                    // curve and End 4.99.
                    End = End - shorterValue;

                    switch (Style)
                    {
                        case (ShortenCurveStyle.AlongCurve):
                            result = shortAlongCurve(Target, Start, End, out endCrvs, out crvError);
                            break;

                        case (ShortenCurveStyle.Sphere):
                            result = shortSphere(Target, Start, End, out endCrvs, out crvError);
                            break;

                        case (ShortenCurveStyle.TangentDirection):
                            result = shortTangent(Target, Start, End, out endCrvs, out crvError);
                            break;
                    }
                }
                else
                {
                    // Open curves reach the style methods unchanged.
                    switch (Style)
                    {
                        case (ShortenCurveStyle.AlongCurve):
                            result = shortAlongCurve(Target, Start, End, out endCrvs, out crvError);
                            break;

                        case (ShortenCurveStyle.Sphere):
                            result = shortSphere(Target, Start, End, out endCrvs, out crvError);
                            break;

                        case (ShortenCurveStyle.TangentDirection):
                            result = shortTangent(Target, Start, End, out endCrvs, out crvError);
                            break;
                    }
                }

            }

            Error = crvError;
            // Passes the style method's pieces through as a new tuple; when Switcher skips a
            // closed curve, both are null.
            CrvEnds = new Tuple<Curve, Curve>(endCrvs.Item1, endCrvs.Item2);

            return result;


        }

        /// <summary>
        /// Supplies the second warning line drawn under the length label, naming the active style.
        /// </summary>
        private string ErrorMessage(ShortenCurveStyle Style)
        {
            string output = "error";

            switch (Style)
            {
                case (ShortenCurveStyle.AlongCurve):
                    output = "AlongCurve Option: End Inputs exceed curve length.";
                    break;

                case (ShortenCurveStyle.Sphere):
                    output = "Sphere Option: End Inputs exceed curve length.";
                    break;

                case (ShortenCurveStyle.TangentDirection):
                    output = "TangentDirection Option: End Inputs exceed curve length.";
                    break;
            }

            return output;
        }


    }



}
