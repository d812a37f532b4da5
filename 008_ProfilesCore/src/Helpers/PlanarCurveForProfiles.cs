using Rhino.Geometry;
using System.Collections.Generic;
using System.Linq;


namespace Profiles.Core.Helpers
{
    /// <summary>
    /// This is a class that contains a Curve the plane in which that curve exists in. This is meant to be used with planar closed curves... There is no validity check.
    /// </summary>
    public class PlanarCurveForProfiles
    {
        /// <summary>
        /// The curve to be used as an element in a 2d profile.
        /// </summary>
        public Curve Curve { get; set; }
        /// <summary>
        /// The plane of the curve. Automatically assigned with the curve.
        /// </summary>
        public Plane CurvePlane { get; private set; }
        /// <summary>
        /// Constructor for this class.
        /// </summary>
        public PlanarCurveForProfiles(Curve curve)
        {
            this.Curve = curve;
            // The plane is computed once, at construction. Assigning a new Curve afterwards does
            // not update CurvePlane.
            this.GetPlane();
        }
        /// <summary>
        /// Gets the plane of the curve and assigns it to the CurvePlane property.
        /// <para>If it fails to get the plane it will set the plane to Plane.Unset</para>
        /// </summary>
        private void GetPlane()
        {
            // The return value is ignored. When no plane is found, the out parameter supplies
            // CurvePlane, which this class's summary says is Plane.Unset. The tolerance is fixed
            // at 0.001 and does not come from the document.
            Curve.TryGetPlane(out Plane curvePlane, 0.001);
            this.CurvePlane = curvePlane;
        }
    }

    /// <summary>
    /// This class houses all curves that SEEM to be coplanar within a tolerance. The idea is that later this object can be used to sort curves according to contained and non-contained relationships
    /// </summary>
    internal class CoplanarCurves
    {
        /// <summary>
        /// A list of the curves that are coplanar and are to constitute one section profile.
        /// </summary>
        public List<Curve> Curves { get; private set; }
        /// <summary>
        /// All of these Curves shall be coplanar within a tolerance to this extent.
        /// </summary>
        public Plane Plane { get; private set; }
        /// <summary>
        /// Tolerance used for area and containment calculations.
        /// </summary>
        double tolerance;

        /// <summary>
        /// This class constructor requires a planar curve for profiles, and to which that Plane shall be the Plane that shall dictate what is a coplanar curve.
        /// </summary>
        /// <param name="planarCurve">The element we will test for other coplanar curves</param>
        public CoplanarCurves(PlanarCurveForProfiles planarCurve, double tolerance)
        {
            // The first curve also fixes Plane for the whole group. Every later curve is compared
            // against this plane, not against a plane fitted to all of the curves.
            Curves = new List<Curve> { planarCurve.Curve };
            // This plane is used in GetSectionCurveSets as the reference plane for every
            // containment test in the group.
            Plane = planarCurve.CurvePlane;
            this.tolerance = tolerance;
        }
        /// <summary>
        /// Add coplanar curves to the Curves list.
        /// </summary>
        public void Add(PlanarCurveForProfiles curve)
        {
            // No coplanarity check happens here. The caller must already have tested the curve
            // against Plane.
            Curves.Add(curve.Curve);
        }
        /// <summary>
        /// This is the meat and potatoes method for this class. 
        /// 
        /// <para>
        /// This method will sort coplanar curves into curves that are perimeter curves and curves that are contained within that perimeter curve.
        /// </para>
        /// 
        /// <para>
        /// Said another way this method will sort the curves into curves that are Outer Curves and Inner Curves.
        /// </para>
        /// 
        /// <para>
        /// The end result is a list of SectionCurveSets.
        /// </para>
        /// 
        /// <para>
        /// Given 2 or more curves this method will:
        ///   <list type="number">
        ///   <item>
        ///         <description>Order the list of curves by area</description>
        ///   </item>
        ///   <item>
        ///         <description>The largest curve not yet used becomes a SectionCurveSet.OuterCurve</description>
        ///   </item>
        ///   <item>
        ///         <description>Every smaller curve not yet used that lies inside it becomes one of its InnerCurves</description>
        ///   </item>
        ///   <item>
        ///         <description>Curves that are not contained become OuterCurves of their own SectionCurveSets.</description>
        ///   </item>
        ///   </list>
        /// </para>
        ///
        /// Essentially this method will pull out SOLID profiles and holes.
        /// </summary>
        public List<SectionCurveSet> GetSectionCurveSets()
        {
            // OrderBy sorts ascending, so the largest area sits at the end of the list. The loops
            // below walk from the end to visit curves from largest to smallest.
            List<Curve> curvesBiggestToSmallest = Curves.OrderBy(x => AreaMassProperties.Compute(x, tolerance).Area).ToList();

            List<SectionCurveSet> output = new List<SectionCurveSet>();
            // A curve is used at most once. Once it is claimed as an inner curve, it is never made
            // an outer curve or claimed by a second set.
            List<Curve> usedCurves = new List<Curve>();

            // Curves are visited from largest area down. Any curve not yet claimed when it is
            // reached starts its own SectionCurveSet.
            for (int i = curvesBiggestToSmallest.Count - 1; i >= 0; i--)
            {
                Curve curve = curvesBiggestToSmallest[i];
                if (!usedCurves.Contains(curve))
                {
                    // Each outer curve gets its own fitted plane here. This plane may differ
                    // slightly from the group's shared Plane, and SetAccurateBBPlane replaces it
                    // later.
                    curve.TryGetPlane(out Plane curvePlane, tolerance);

                    var sectionCurveSets = new SectionCurveSet(curve, curvePlane);
                    // Only curves smaller in area than the current outer curve are candidates to
                    // become its inner curves.
                    for (int j = i - 1; j >= 0; j--)
                    {
                        Curve curve2 = curvesBiggestToSmallest[j];
                        if (!usedCurves.Contains(curve2))
                        {
                            // The test uses the group's shared Plane and the tolerance passed into
                            // the constructor.
                            var relationship = Curve.PlanarClosedCurveRelationship(curve, curve2, this.Plane, tolerance);
                            if (relationship == RegionContainment.BInsideA)
                            {
                                sectionCurveSets.AddInnerCurve(curve2);
                                usedCurves.Add(curve2);
                            }
                        }
                    }
                    // The outer curve is marked as used only after the inner loop finishes. It is
                    // never compared with itself, because j starts at i - 1.
                    usedCurves.Add(curve);
                    // A curve with no contained curves still produces a set, with an empty
                    // InnerCurves list.
                    output.Add(sectionCurveSets);
                }
            }
            return output;
        }
    }
}
