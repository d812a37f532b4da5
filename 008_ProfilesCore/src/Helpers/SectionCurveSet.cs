using Soltavex.Ape.RhinoUtils.Utilities;
using Rhino.Geometry;
using System.Collections.Generic;

namespace Profiles.Core.Helpers
{
    ///<summary>
    ///This is a class that bundles coplanar curves and sorts them as one big outer curve which serves to define the profile curve. Any inner curves will become holes.
    ///The plane of the outer curve is deemed as the plane of the profile. 
    ///Profile 2d curves must be closed and co-planar. They cannot inherently self-intersect.
    ///</summary>
    public class SectionCurveSet
    {
        /// <summary>
        /// The outer closed curve that defines the perimeter of a Profile2D
        /// </summary>
        public Curve OuterCurve { get; set; }
        /// <summary>
        /// Contained inner curves that are closed and completely contained within the outer curve.
        /// The inner curves are the holes of a Profile2D
        /// </summary>
        public List<Curve> InnerCurves { get; set; }
        /// <summary>
        /// The plane of the OuterCurve. All InnerCurves must be in the same plane as this.
        /// </summary>
        public Plane Plane { get; set; }
        ///This is a class that groups several curves as an outer and inner curves that will comprise one section profile.
        ///<para>outerCurve: The closed curve that must best represent the perimeter of the profile.</para>
        public SectionCurveSet(Curve outerCurve, Plane plane)
        {
            this.OuterCurve = outerCurve;
            this.InnerCurves = new List<Curve>();
            this.Plane = plane;
        }
        /// <summary>
        /// Adds an InnerCurve to the internal list given a curve object.
        /// </summary>
        /// <param name="innerCurve"> Closed curve to add to the list. </param>
        public void AddInnerCurve(Curve innerCurve) { this.InnerCurves.Add(innerCurve); }

        /// <summary>
        /// Use this method after all InnerCurves have been added. This will calculate more accurately the OuterCurve's Plane property.
        /// </summary>
        public void SetAccurateBBPlane() { Plane = GetOuterCurvePlaneForSection(OuterCurve); }

        /// <summary>
        /// This method will get a more accurate Plane for the Profile2D based on 2D bounding box of the outer curve.
        /// </summary>
        public static Plane GetOuterCurvePlaneForSection(Curve curve)
        {
            Plane profilePlane = Plane.Unset;
            if (curve.TryGetPlane(out Plane plane))
            {
                // The first pass works in the curve's own fitted plane, so the box axes follow the
                // curve and not the world axes.
                var box = Boxes.GetMinimalBoundingBox2D(curve, plane, 10, false, out double t, 0.1);
                // The box's first corner becomes the new origin, so each later pass starts from a
                // plane anchored on the curve's own extents.
                var inPlane = new Plane(box.GetCorners()[0], box.Plane.XAxis, box.Plane.YAxis);

                // Each pass feeds the plane from the one before. The last argument rises from 0.1
                // through 1 and 10 to 100, and later passes use true for the boolean flag where
                // the first used false.
                var box2 = Boxes.GetMinimalBoundingBox2D(curve, inPlane, 10, true, out t, 1);
                var inPlane2 = new Plane(box2.GetCorners()[0], box2.Plane.XAxis, box2.Plane.YAxis);

                var box3 = Boxes.GetMinimalBoundingBox2D(curve, inPlane2, 10, true, out t, 10);
                var inPlane3 = new Plane(box3.GetCorners()[0], box3.Plane.XAxis, box3.Plane.YAxis);

                var box4 = Boxes.GetMinimalBoundingBox2D(curve, inPlane3, 10, true, out t, 100);
                var inPlane4 = new Plane(box4.GetCorners()[0], box4.Plane.XAxis, box4.Plane.YAxis);

                // Only the fourth plane is returned. The three before it serve only as starting
                // planes for the next pass.
                return inPlane4;
            }
            // A curve that is not planar yields Plane.Unset. The transforms built from this plane
            // in TransformCurvesToOrigin and GetProfileCreationData then start from Unset.
            return profilePlane;
        }

        /// <summary>
        /// This will transform the outercurve and all of the innercurves from Plane to WorldXY.
        /// </summary>
        public void TransformCurvesToOrigin()
        {
            // The curves are changed in place. Call this only after SetAccurateBBPlane, because
            // the transform is built from whatever Plane holds at the time of the call.
            var transform = Transform.PlaneToPlane(Plane, Plane.WorldXY);
            this.OuterCurve.Transform(transform);
            // The inner curves move by the same transform as the outer curve, so holes keep their
            // position relative to the perimeter.
            this.InnerCurves.ForEach(x => x.Transform(transform));
        }
        /// <summary>
        /// This is a helper class that outputs a Profile3DCreationData class. 
        /// </summary>
        /// <param name="name">The name that is to be given to the Profile</param>
        public Profile3DCreationData GetProfileCreationData(string name)
        {
            // This maps WorldXY back to Plane, the reverse of TransformCurvesToOrigin. It lets the
            // consumer place the flat profile back where the curves came from.
            var transform = Transform.PlaneToPlane(Plane.WorldXY, Plane);
            // Only the outer curve is duplicated here. The inner curve objects in this set are
            // passed in as they are.
            var profile = Profiles.Core.Profile.Profile2D.Create(this.OuterCurve.DuplicateCurve(), this.InnerCurves, Plane.WorldXY, ApeCommon.Elements.LevelOfDetail.Maximum);
            if (!string.IsNullOrWhiteSpace(name))
            {
                profile.Name = name;
            }
            return new Profile3DCreationData(profile, transform);
        }
    }
}
