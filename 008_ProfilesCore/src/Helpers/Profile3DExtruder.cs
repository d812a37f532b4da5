/*
 * Runs the interactive step that extrudes a set of placed profile sections into 3D profiles. The
 * constructor keeps only the largest group of sections that share one orientation and uses the
 * first one's transform as the reference for the pick line. Extrude prompts for a point on that
 * line, a typed length or a linear curve, and previews each section's extrusion while the cursor
 * moves. Profiles are built once input is accepted and are added to the document only then;
 * cancelling adds nothing. Each Profile3DCreationData's ExtrusionPath is mutable state that both
 * the preview and the final input rewrite.
 */
using Rhino.Commands;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Profiles.Core.Helpers
{
    public class Profile3DExtruder
    {
        /// <summary>
        /// Replaced in the constructor by the largest orientation group, so sections outside it are
        /// never extruded.
        /// </summary>
        private List<Profile3DCreationData> CreationDatas { get; set; }
        private Rhino.RhinoDoc Doc { get; set; }
        private Transform CommonTransform { get; set; }
        private Rhino.PersistentSettings PersistentSettings { get; set; }

        public Profile3DExtruder(Rhino.RhinoDoc doc, List<Profile3DCreationData> creationDatas, Rhino.PersistentSettings persistentSettings)
        {
            CreationDatas = creationDatas;
            Doc = doc;
            GetCommonPlane();

            PersistentSettings = persistentSettings;
        }

        public void Extrude()
        {
            if (CreationDatas.Count == 0)
            {
                return;
            }

            Plane referencePlaneForPath = Plane.WorldXY;
            // The pick line runs through the common section's origin along its normal, and
            // Constrain keeps picked points on it.
            referencePlaneForPath.Transform(CommonTransform);
            var ordinateLine = new Rhino.Geometry.Line(referencePlaneForPath.Origin, referencePlaneForPath.Normal);

            // Gives the starting state of the BothSides toggle.
            PersistentSettings.TryGetBool("extrudeBothSides", out bool extrudeBothSides);

            double defaultDistance = 0;

            var extrudeBothSidesToggle = new OptionToggle(extrudeBothSides, "No", "Yes");

            GetPoint getPoint = new GetPoint();
            var toggleIndex = getPoint.AddOptionToggle("BothSides", ref extrudeBothSidesToggle);
            var curveOptionIndex = getPoint.AddOption("FromCurve");

            getPoint.SetCommandPrompt($"Extrusion Length <{Math.Round(defaultDistance, 2)}> or Seclect Point");
            getPoint.Constrain(ordinateLine);

            getPoint.DynamicDraw += (sender, e) =>
            {
                foreach (Profile3DCreationData creationData in CreationDatas)
                {
                    // The preview rewrites every section's ExtrusionPath on each cursor move; the
                    // accepted input overwrites it again before creation.
                    creationData.SetExtrusionPath(e.CurrentPoint, extrudeBothSidesToggle.CurrentValue, referencePlaneForPath);

                    if (creationData.ExtrusionPath.IsValid)
                    {
                        var displayBrep = creationData.GetDisplayBrep();
                        if (displayBrep is null)
                        {
                            // A failed extrusion ends this draw pass, so later sections are not
                            // drawn in that frame.
                            return;
                        }

                        // GetDisplayBrep returns local geometry, and this moves it to where the
                        // section sits.
                        displayBrep.Transform(creationData.Transform);
                        e.Display.DrawBrepWires(displayBrep, Color.Blue);
                    }
                }
            };

            // Loops until a point or number is accepted; other results are handled below and
            // either re-prompt or leave.
            while (!GetExtrusionLine(Doc, getPoint, ref extrudeBothSidesToggle, referencePlaneForPath, CreationDatas))
            {
                if (getPoint.Result() == GetResult.Option)
                {
                    //User selects to extrude from a curve
                    if (getPoint.Option().Index == curveOptionIndex)
                    {
                        var getObject = new GetObject();
                        // Only curves that are linear within model tolerance can be picked,
                        // because only the curve's endpoints define the path.
                        getObject.SetCustomGeometryFilter((x, y, z) => y is Rhino.Geometry.Curve candidate && candidate.IsLinear(Doc.ModelAbsoluteTolerance));
                        getObject.SetCommandPrompt("Select Extrusion Path");
                        getObject.AcceptNothing(false);
                        getObject.Get();

                        if (getObject.CommandResult() != Result.Success)
                        {
                            return;
                        }

                        var curve = getObject.Object(0)?.Curve();
                        foreach (Profile3DCreationData creationData in CreationDatas)
                        {
                            creationData.SetExtrusionPath(curve);
                            creationData.CreateProfile(Doc);
                        }

                        // Leaves the loop so the curve-based profiles are added below.
                        break;
                    }

                    //User toggled both sides option
                    if (getPoint.Option().Index == toggleIndex)
                    {
                        // The ref toggle already holds the new value, so the re-prompt and the
                        // preview use the changed side setting.
                        continue;
                    }
                }

                // Cancel, no input, or any other option leaves without adding profiles.
                return;
            }

            // Create Profiles from creation datas
            foreach (Profile3DCreationData creationData in CreationDatas)
            {
                creationData.AddProfile3DToDocument(Doc);
            }
        }

        private static bool GetExtrusionLine(Rhino.RhinoDoc doc, GetPoint getPoint, ref OptionToggle bothSideToggle, Plane referencePlane, List<Profile3DCreationData> profile3DCreationDatas)
        {
            // With the second argument false, a typed zero length is not accepted.
            getPoint.AcceptNumber(true, false);

            double distance = 0.0;

            GetResult result = getPoint.Get();

            if (result == GetResult.Point)
            {
                var ip = getPoint.Point();
                foreach (Profile3DCreationData creationData in profile3DCreationDatas)
                {
                    // Each section gets the same symmetric or one-sided span from the shared
                    // reference plane, projected onto its own normal.
                    creationData.SetExtrusionPath(ip, bothSideToggle.CurrentValue, referencePlane);

                    // Create profiles
                    creationData.CreateProfile(doc);
                }

                return true;
            }
            else if (result == GetResult.Number)
            {
                distance = getPoint.Number();

                // Create profile from distance
                foreach (Profile3DCreationData creationData in profile3DCreationDatas)
                {
                    // A typed length extrudes each section along its own normal, without using the
                    // reference plane.
                    creationData.SetExtrusionPath(distance, bothSideToggle.CurrentValue);

                    // Create profiles
                    creationData.CreateProfile(doc);
                }
                return true;
            }

            // False makes Extrude check the result for an option or a cancel.
            return false;
        }

        private void GetCommonPlane()
        {
            // With no sections CommonTransform stays unset, but Extrude returns on the same empty
            // check before reading it.
            if (CreationDatas.Count == 0)
            {
                return;
            }

            // Get common angles between the creation datas
            var groups = CreationDatas.GroupBy(x => new { AngleToWorldXY = x.AngleToWorldXY, AngleToWorldYZ = x.AngleToWorldYZ, AngleToWorldZX = x.AngleToWorldZX, SideXY = NormalSideSign(x.Transform, 0), SideYZ = NormalSideSign(x.Transform, 1), SideZX = NormalSideSign(x.Transform, 2) }).Select(grp => grp.ToList()).ToList();

            // Find the most common plane
            List<Profile3DCreationData> mostCommonCreationDatas = new List<Profile3DCreationData>();
            // The groups are keyed on the rounded angles plus the sign of each pair of normal
            // components; angles alone would match normals (1,1,0) and (1,−1,0), whose X·Y signs
            // differ. A normal and its reverse share a key. The strict > keeps the first group
            // found when two are tied.
            foreach (List<Profile3DCreationData> group in groups)
            {
                if (group.Count > mostCommonCreationDatas.Count)
                {
                    mostCommonCreationDatas = group;
                }
            }

            CreationDatas = mostCommonCreationDatas;
            // All kept sections share one orientation, so the first one's transform serves as the
            // reference.
            CommonTransform = CreationDatas[0].Transform;
        }

        private static int NormalSideSign(Transform transform, int axis)
        {
            Vector3d normal = Vector3d.ZAxis;
            normal.Transform(transform);
            // Axis 0 takes X·Y, 1 takes Y·Z and anything else Z·X of the transformed Z axis.
            double product = axis == 0 ? normal.X * normal.Y : axis == 1 ? normal.Y * normal.Z : normal.Z * normal.X;
            // Returns −1, 0 or 1; products within ZeroTolerance count as 0, so a normal lying on a
            // world plane is not split into groups by noise.
            return Math.Abs(product) < Rhino.RhinoMath.ZeroTolerance ? 0 : Math.Sign(product);
        }
    }
}
