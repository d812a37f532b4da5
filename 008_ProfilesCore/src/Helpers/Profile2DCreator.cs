using Profiles.Core.Profile;
using Soltavex.Ape.RhinoUtils;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino;
using Rhino.DocObjects;
using System.Collections.Generic;
using System;
using Rhino.Display;
using Soltavex.Ape.RhinoUtils.Extensions;
using System.Linq;
using ApeCommon.Elements;

namespace Profiles.Core.Helpers
{
    /// <summary>
    /// This is a helper class that makes Profile2D's from a list of closed planar curves. It will sort them into InnerCurves and OuterCurves and outputs a SectionCurveSet
    /// </summary>
    public class Profile2DCreator
    {
        /// <summary>
        /// Final Profile2Ds that have been created from the input curves
        /// </summary>
        public List<Profile3DCreationData> OutputProfileCreationData { get; set; }
        /// <summary>
        /// Curves from the InputBlock
        /// </summary>
        private List<Curve> InputCurves { get; set; }
        /// <summary>
        /// The Curves that have been confirmed to be planar and close and ready to be used as profile curves
        /// </summary>
        private List<PlanarCurveForProfiles> ProfileCurves { get; set; }
        /// <summary>
        /// These are curves that have been sorted as Inner or Outer Sections
        /// </summary>
        List<SectionCurveSet> SectionCurves { get; set; }
        /// <summary>
        /// All of the the coplanar curves
        /// </summary>
        List<CoplanarCurves> CoplanarCurvesList { get; set; }
        /// <summary>
        /// The Profiles derived from this class will have the same name as the Block from which they come. 
        /// </summary>
        string profileNameFromBlock { get; set; }
        
        /// <summary>
        /// Default constructor. 
        /// </summary>
        /// <param name="inputCurves"> The curves to be made into profile 2ds</param>
        /// <param name="doc">The document whose tolerance is used</param>
        public Profile2DCreator(List<Curve> inputCurves, RhinoDoc doc)
        {
            InputCurves = inputCurves;
            Doc = doc;
            // Steps run in a fixed order. Each step reads the list the one before it filled: input
            // curves, planar curves, coplanar groups, section sets, then creation data.
            ProcessInputCurves();
            SortCoplanarCurves();
            SortIntoSectionCurves();
            CreateProfile2Ds();
        }

        /// <summary>
        /// Doc must be set before ProcessInputCurves runs, because the later steps read its
        /// ModelAbsoluteTolerance.
        /// </summary>
        private RhinoDoc Doc { get; set; }

        /// <summary>
        /// Constructor that takes its curves and profile name from a block.
        /// </summary>
        /// <param name="block">The block instance holding the curves</param>
        public Profile2DCreator(InstanceObject block)
        {
            // In this constructor the tolerance comes from the block's own document.
            Doc = block.Document;

            GetInputCurvesfromBlock(block);

            // The definition name becomes the name of every profile made from this block. The
            // curve-list constructor leaves it null, so its profiles keep their default names.
            profileNameFromBlock = block.InstanceDefinition.Name;

            ProcessInputCurves();
            SortCoplanarCurves();
            SortIntoSectionCurves();
            CreateProfile2Ds();
        }

        /// <summary>
        /// Sets the InputCurves property to the curves contained in the block.
        /// </summary>
        private void GetInputCurvesfromBlock(InstanceObject block)
        {
            // The attribute list is fetched but not used. Only the geometry is read.
            block.GetInternalBlockGeometries(out List<GeometryBase> geometries, out List<ObjectAttributes> objectAttributes);
            InputCurves = new List<Curve>();
            foreach (GeometryBase geometry in geometries)
            {
                // Geometry of any other type in the block is dropped without notice.
                if (geometry is Curve curve) { InputCurves.Add(curve); }
            }
        }

        /// <summary>
        /// Keeps the closed planar input curves together with their planes
        /// </summary>
        private void ProcessInputCurves()
        {
            ProfileCurves = new List<PlanarCurveForProfiles>();
            foreach (Curve curve in InputCurves)
            {
                // Open curves and curves that are not planar are skipped, not reported. An input
                // with no usable curves yields an empty output list.
                if (curve.IsClosed && curve.IsPlanar(0.001))
                {
                    PlanarCurveForProfiles planarCurveForProfiles = new PlanarCurveForProfiles(curve);
                    ProfileCurves.Add(planarCurveForProfiles);
                }
            }
        }

        /// <summary>
        /// This method sorts all of the curves that are comprised of an instance definition into coplanar curve lists
        /// </summary>
        private void SortCoplanarCurves()
        {
            CoplanarCurvesList = new List<CoplanarCurves>();
            foreach (PlanarCurveForProfiles curveData in ProfileCurves)
            {
                if (CoplanarCurvesList.Count == 0)
                {
                    // The first planar curve always starts a new group.
                    CoplanarCurvesList.Add(new CoplanarCurves(curveData, Doc.ModelAbsoluteTolerance));
                }
                else
                {
                    bool added = false;
                    foreach (CoplanarCurves existingCurveDatas in CoplanarCurvesList)
                    {
                        // The first matching group wins, and the test is against that group's
                        // first-curve plane. If a curve matches two groups, it goes to the one
                        // created earlier.
                        if (existingCurveDatas.Plane.IsCoplanar(curveData.CurvePlane, Doc.ModelAbsoluteTolerance, true))
                        {
                            existingCurveDatas.Add(curveData);
                            added = true;
                            // The loop stops at the first match, so a curve is never added to two
                            // groups.
                            break;
                        }
                    }
                    if (!added)
                    {
                        CoplanarCurvesList.Add(new CoplanarCurves(curveData, Doc.ModelAbsoluteTolerance));
                    }
                }
            }
        }

        /// <summary>
        /// This method sorts curves into inner and outer curves which is contained in a section class
        /// </summary>
        private void SortIntoSectionCurves()
        {
            SectionCurves = new List<SectionCurveSet>();
            foreach (CoplanarCurves curveData in CoplanarCurvesList) {
                SectionCurves.AddRange(curveData.GetSectionCurveSets());
            }
            foreach (SectionCurveSet item in SectionCurves) {
                // The fitted plane must be set before the transform, because
                // TransformCurvesToOrigin builds its transform from Plane.
                item.SetAccurateBBPlane();
                // After this step the curves of every set lie in WorldXY. CreateProfile2Ds depends
                // on this.
                item.TransformCurvesToOrigin();
            }
        }

        /// <summary>
        /// Sets the OutputProfileCreationData
        /// </summary>
        private void CreateProfile2Ds()
        {
            OutputProfileCreationData = new List<Profile3DCreationData>();
            foreach (SectionCurveSet set in SectionCurves)
            {
                // Output order follows the order of SectionCurves: group by group, and within each
                // group from the largest outer curve down.
                OutputProfileCreationData.Add(set.GetProfileCreationData(profileNameFromBlock));
            }
        }

        /// <summary>
        /// Checks if all curves are the same plane and closed. This is a helper method relevant for CreateProfile()
        /// <para>Use to ensure your lists are compatible for profile generation.</para>
        /// </summary>
        public static bool CommonCurvePlane(double tolerance, List<Curve> curves, out Plane curvePlane, out string message)
        {
            // Every failure path sets curvePlane back to Plane.Unset. It is only meaningful when
            // the method returns true.
            curvePlane = Plane.Unset;
            for (var i = 0; i < curves.Count; i++)
            {
                var curve = curves[i];
                if (!curve.IsClosed)
                {
                    message = "All curves must be closed";
                    curvePlane = Plane.Unset;
                    return false;
                }
                // The code checks for null before it reads Count.
                var intersections = Intersection.CurveSelf(curve, tolerance);
                if (intersections != null)
                {
                    if (intersections.Count > 0)
                    {
                        message = "Contains self intersecting curves";
                        curvePlane = Plane.Unset;
                        return false;
                    }
                }

                // Each curve's plane is fitted separately, so coplanarity is then tested pairwise
                // against the first curve's plane.
                if (!curve.TryGetPlane(out Plane plane, tolerance))
                {
                    message = "All curves must be planar";
                    curvePlane = Plane.Unset;
                    return false;
                }

                //Ensures that all curves are the same plane
                if (i != 0)
                {
                    //There is the special case that a Plane.Unset plane is coplanar with a Plane.WorldXY plane. So curves must have a real plane.
                    if (!curvePlane.IsCoplanar(plane, tolerance, true))
                    {
                        message = "All curves must be coplanar";
                        curvePlane = Plane.Unset;
                        return false;
                    }
                }
                else
                {
                    // The first curve's plane becomes the reference for every curve after it. An
                    // empty list returns true with Plane.Unset.
                    curvePlane = plane;
                }
            }
            message = "";
            return true;
        }

        /// <summary>
        /// Returns the real profile outer curve and inner curves in the same plane.
        /// </summary>
        public static void GetCurvesForProfiles(RhinoDoc doc, List<Curve> inputCurves, out Curve outerCurve, out List<Curve> innerCurves)
        {
            // Invalid input throws, with the message from CommonCurvePlane. An empty list passes
            // that check, gets a null outer curve here, and the loop below does not run.
            if (!Profile2DCreator.CommonCurvePlane(doc.ModelAbsoluteTolerance, inputCurves, out Plane curvePlane, out string message)) { throw new Exception(message); }

            innerCurves = new List<Curve>();
            // The outer curve is the one with the largest enclosed area.
            Curve outerCurve1 = inputCurves.OrderByDescending(x => AreaMassProperties.Compute(x, doc.ModelAbsoluteTolerance).Area).FirstOrDefault();
            // This removes the outer curve from the caller's own list, so the list the caller
            // passed in is changed.
            inputCurves.Remove(outerCurve1);
            for (int i = 0; i < inputCurves.Count; i++)
            {
                // Each remaining curve is tested only against the outer curve. A curve whose
                // relationship is not BInsideA (inside the outer curve) is neither returned nor kept here.
                var outcome = Curve.PlanarClosedCurveRelationship(outerCurve1, inputCurves[i], curvePlane, doc.ModelAbsoluteTolerance);
                if (outcome == RegionContainment.BInsideA)
                {
                    innerCurves.Add(inputCurves[i]);
                }
            }
            outerCurve = outerCurve1;
        }

        /// <summary>
        /// Returns a Profile2D from a outerCurve, Plane, and some innerCurves. 
        /// </summary>
        public static Profile2D CreateProfile(RhinoDoc doc, Plane sectionPlane, string sectionName, Curve outerCurve, List<Curve> innerCurves)
        {
            //Curve Plane to World
            var t = Transform.PlaneToPlane(Plane.WorldXY, sectionPlane).GetInverse();
            // The caller's curves are transformed in place, and they stay in WorldXY after the
            // method returns.
            outerCurve.Transform(t);
            foreach (var crv in innerCurves) { crv.Transform(t); }

            // The unit system is set after Create, so Create itself does not see the document
            // units.
            var p = Profile2D.Create(outerCurve.DuplicateCurve(), innerCurves, Plane.WorldXY, LevelOfDetail.Maximum);
            p.ElementUnitSystem = doc.ModelUnitSystem;
            if (p.CurrentMember.IsValid)
            {
                p.Name = sectionName;

                return p;
            }
            // An invalid profile gives null instead of throwing. Callers must check for null.
            return null;
        }
    }
}
