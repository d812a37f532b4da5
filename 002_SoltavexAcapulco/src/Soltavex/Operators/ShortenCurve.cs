/*
 * Runs an interactive Rhino command that shortens the selected curves at both ends, previewing the
 * result while the user adjusts the options. Shorten sets the order: SelectCurves gathers curves,
 * GetOptions shows the prompt and writes the chosen values into the shared PersistentSettings, and
 * CutAndAdd reads those same keys back for each curve. The trimming itself is done by
 * CurvesOptions.ShortenCrvLeftOvers, whose list holds the middle piece, then the start slice, then
 * the end slice. Each curve in the document is replaced by its middle piece, and the cut ends are
 * added when KeepCuts is on.
 */
using Soltavex.Acapulco.Display;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using System;
using System.Collections.Generic;

namespace Soltavex.Operators
{
    public static class ShortenCurve
    {
        // persistent setting keys
        static readonly string shortenStartKey = "ShortenCurves_atStartKey";
        static readonly string shortenEndKey = "ShortenCurves_atEndKey";
        static readonly string keepCutsKey = "ShortenCurves_keepCuts";
        static readonly string closedCrvKey = "ShortenCurves_closed";
        static readonly string styleKey = "ShortenCurves_style";
        /// <summary>
        /// Settings are passed by ref so that values saved in GetOptions are what CutAndAdd reads
        /// for every curve.
        /// </summary>
        public static void Shorten(RhinoDoc doc, ref PersistentSettings settings)
        {
            List<CurveObject> selectedCurves = SelectCurves(doc);
            if (selectedCurves.Count < 1)
                return;

            // GetOptions saves the settings even when the user cancels, so the last values are
            // stored but no curve is changed.
            if (GetOptions(selectedCurves, doc, ref settings)) // true if the user cancelled
                return;


            foreach (CurveObject curve in selectedCurves)
            {
                CutAndAdd(curve, settings, doc);
            }


        }
        static List<CurveObject> SelectCurves(RhinoDoc doc)
        {
            var go = new GetObject();
            go.SetCommandPrompt("Select curves to shorten");
            go.SubObjectSelect = false;
            go.AcceptNothing(true);
            go.EnablePreSelect(true, true);
            go.GeometryFilter = ObjectType.Curve;

            // Curves already selected in the document are fed to the picker, so a preselection is
            // used without prompting again.
            foreach (var item in doc.Objects.GetSelectedObjects(false, false))
            {
                go.AppendToPickList(new ObjRef(item));
            }


            // Keeps prompting until curves are picked or the user cancels; with AcceptNothing on,
            // Enter alone gives Nothing and loops again.
            while (go.Result() != GetResult.Object && go.Result() != GetResult.Cancel)
            {
                go.GetMultiple(0, 0);
            }

            var curves = new List<CurveObject>();
            foreach (var obj in go.Objects())
            {
                if (obj.Object() is CurveObject curveObj)
                {
                    curves.Add(curveObj);
                }
            }
            return curves;
        }

        /// <summary>
        /// This method presents the shorten options dialog to the user.
        /// </summary>
        /// <param name="curves">The selected curves for the command.</param>
        /// <param name="doc">The active document.</param>
        /// <returns>True if user cancelled the command, otherwise false.</returns>
        static bool GetOptions(List<CurveObject> curves, RhinoDoc doc, ref PersistentSettings settings)
        {
            bool flagOut = false;
            double defaultValue = 100.0;
            double defaultEndValue = 100.0;

            // read persistent settings
            double shortenStart = settings.GetDouble(shortenStartKey, defaultValue);
            double shortenEnd = settings.GetDouble(shortenEndKey, defaultEndValue);
            bool keepCuts = settings.GetBool(keepCutsKey, false);
            bool isClosed = settings.GetBool(closedCrvKey, false);

            int defaultStyleOptValue = 1;
            int styleOptValue = settings.GetInteger(styleKey, defaultStyleOptValue);

            // setup command options
            var optShortenStart = new OptionDouble(shortenStart);
            var optShortenEnd = new OptionDouble(shortenEnd);
            var optKeepCuts = new OptionToggle(keepCuts, "Off", "On");
            var optIsClosed = new OptionToggle(isClosed, "No", "Yes");
            var optStyle = new OptionInteger(styleOptValue, 0, 3);
            // The list index is passed unchanged as the style option, so these names must stay in
            // this order: 0 sphere, 1 along length, 2 tangent plane.
            string[] optionNames = { "Sphere", "AlongCurve", "TangentDirection" };

            var go = new GetOption();
            go.AddOptionDouble("AtStart", ref optShortenStart);
            go.AddOptionDouble("AtEnd", ref optShortenEnd);
            go.AddOptionToggle("KeepCuts", ref optKeepCuts);
            go.AddOptionToggle("ShortenClosedCurves", ref optIsClosed);
            int listOptIndex = go.AddOptionList("ShortenSytle", optionNames, styleOptValue);
            go.AcceptNothing(true);


            // The conduit is enabled only while this prompt runs and is disabled after the loop,
            // so the preview never outlives the dialog.
            var previewCurveConduit = new PreviewDisplay { Enabled = true };

            // Each pass rebuilds the preview from the current option values, redraws the views,
            // then waits for input; Enter with no option ends the loop and keeps the values.
            while (go.Result() != GetResult.Nothing)
            {
                previewCurveConduit.ClearGeometry();

                isClosed = optIsClosed.CurrentValue;

                if (go.Result() == GetResult.Option)
                {
                    if (go.OptionIndex() == listOptIndex)
                    {
                        // The list choice has no option object that tracks it, so the picked index
                        // is read back here.
                        styleOptValue = go.Option().CurrentListOptionIndex;
                    }
                }
                foreach (CurveObject curveObj in curves)
                {
                    // Open curves are always previewed; closed ones only when ShortenClosedCurves
                    // is Yes.
                    if (!isClosed && curveObj.CurveGeometry.IsClosed)
                        continue;
                    double tolerance = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;

                    // If AtStart plus AtEnd is not less than a curve's length, CurvesOptions
                    // throws, and nothing here catches it. For example, a 150-unit curve with 100
                    // at each end throws.
                    if (ShortenActualCurve(curveObj.Geometry as Curve, optShortenStart.CurrentValue, optShortenEnd.CurrentValue,
                    styleOptValue, tolerance, out List<Curve> resultingCurves)
                    && go.Result() != GetResult.Cancel)
                    {
                        previewCurveConduit.AddGeometry(resultingCurves);
                    }
                }

                if (go.Result() == GetResult.Cancel)
                {
                    previewCurveConduit.ClearGeometry();
                    flagOut = true;
                    break;
                }
                doc.Views.Redraw();

                go.Get();
            }
            previewCurveConduit.Enabled = false;
            // save settings
            settings.SetDouble(shortenStartKey, optShortenStart.CurrentValue);
            settings.SetDouble(shortenEndKey, optShortenEnd.CurrentValue);
            settings.SetBool(keepCutsKey, optKeepCuts.CurrentValue);
            // isClosed comes from the local copy updated at the top of each pass, while the other
            // values are read straight from their option objects.
            settings.SetBool(closedCrvKey, isClosed);
            settings.SetInteger(styleKey, styleOptValue);

            return flagOut;
        }

        /// <summary>
        /// Returns true whenever the chosen method produced any pieces. An unrecognised style, or a
        /// tangent cut with no plane hit, yields an empty list and false.
        /// </summary>
        static bool ShortenActualCurve(Curve curve, double shortStart, double shortEnd, int styleOptValue, double tolerance, out List<Curve> resultingCurves)
        {
            resultingCurves = CurvesOptions.ShortenCrvLeftOvers(curve, shortStart, shortEnd, tolerance, styleOptValue);
            if (resultingCurves.Count > 0)
            {
                return true;
            }
            return false;
        }

        private static void CutAndAdd(CurveObject curveObj, PersistentSettings settings, RhinoDoc doc)
        {
            // Reads the values GetOptions saved. Closed curves are skipped unless that toggle was
            // stored as on.
            if (!settings.GetBool(closedCrvKey) && curveObj.CurveGeometry.IsClosed)
                return;
            double tolerance = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
            if (ShortenActualCurve(curveObj.CurveGeometry, settings.GetDouble(shortenStartKey), settings.GetDouble(shortenEndKey),
                settings.GetInteger(styleKey), tolerance, out List<Curve> resultingCurves))
            {
                // Only the middle piece replaces the original object. If it is invalid, the method
                // returns early, so the curve stays as it was and no cut ends are added.
                if (resultingCurves[0].IsValid)
                {
                    doc.Objects.Replace(curveObj.Id, resultingCurves[0]);
                }
                else
                {
                    Point3d cP = curveObj.CurveGeometry.PointAtNormalizedLength(0.5);
                    return;
                }
                if (settings.GetBool(keepCutsKey))
                {
                    // The count checks allow for lists shorter than three, so only the end slices
                    // that exist are added.
                    if (resultingCurves.Count > 1)
                    {
                        doc.Objects.AddCurve(resultingCurves[1]);
                    }
                    if (resultingCurves.Count > 2)
                    {
                        doc.Objects.AddCurve(resultingCurves[2]);
                    }
                }
            }
        }
    }
}
