/*
 * Holds one level of detail of a 2D profile: a closed outline and its hole curves, all validated
 * and moved into the world XY plane. The constructor requires a closed outline, then
 * SetOutlineCurve checks and relocates a copy of it, after which SetInnerCurve checks each hole
 * against the outline and the holes already kept. IsValid is recomputed by CheckIfValid from the
 * outline and level of detail and cleared by failed checks; AllCurves and SectionBrep read the
 * stored curves according to it. Fields round-trip through named ISerializable entries.
 */
using ApeCommon.Elements;
using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Profiles.Core.Profile
{
    [Serializable]
    public class Profile2DMember : ISerializable
    {
        public LevelOfDetail LOD { get; set; }
        public Curve OutlineCurve { get; private set; }
        public List<Curve> InnerCurves { get; private set; } = new List<Curve>();
        /// <summary>
        /// Set by CheckIfValid, cleared by failed checks, or assigned from outside; AllCurves
        /// returns nothing while it is false.
        /// </summary>
        public bool IsValid { get; set; }

        public Profile2DMember(LevelOfDetail lOD, Curve outlineCurve, List<Curve> innerCurves, Plane plane)
        {
            LOD = lOD;

            // OutlineCurve must be closed - this is how a member is determined to be volumetric.
            if (!outlineCurve.IsClosed)
                throw new ArgumentException("Outline curve is not closed", nameof(outlineCurve));

            SetOutlineCurve(outlineCurve, plane);
            // A hole crossing the outline or another hole makes the member invalid, not left out.
            if (!SetInnerCurve(innerCurves, plane)) IsValid = false;
        }

        public Profile2DMember(SerializationInfo info, StreamingContext context)
        {
            // Entries are read by name; a missing entry keeps its default, such as an empty hole
            // list or IsValid false.
            SerializationInfoEnumerator enumerator = info.GetEnumerator();

            while (enumerator.MoveNext())
            {
                SerializationEntry entry = enumerator.Current;
                switch (entry.Name)
                {
                    case "lod":
                        LOD = (LevelOfDetail)info.GetValue(entry.Name, typeof(LevelOfDetail));
                        break;
                    case "outlineCurve":
                        OutlineCurve = (Curve)info.GetValue(entry.Name, typeof(Curve));
                        break;
                    case "innerCurves":
                        InnerCurves = (List<Curve>)info.GetValue(entry.Name, typeof(List<Curve>));
                        break;
                    case "isValid":
                        IsValid = info.GetBoolean(entry.Name);
                        break;
                }
            }
        }

        /// <summary>
        /// Flip profile about ZX plane.
        /// </summary>
        public void Flip()
        {
            // Mirroring in world ZX negates Y, so (2, 3, 0) becomes (2, -3, 0); curves already in
            // world XY stay in that plane.
            Transform mirror = Transform.Mirror(Plane.WorldZX);

            OutlineCurve.Transform(mirror);
            InnerCurves.ForEach(c => c.Transform(mirror));
        }

        private bool IsSelfIntersecting(Curve curve)
        {
            // Any event CurveSelf finds within 0.001 counts as self-intersecting.
            return Intersection.CurveSelf(curve, 0.001) is CurveIntersections ci && ci.Count > 0 == true;
        }

        public bool SetOutlineCurve(Curve outlineCurve, Plane curvePlane)
        {
            if (!outlineCurve.IsValid)
            {
                IsValid = false;
                return false;
            }

            if (IsSelfIntersecting(outlineCurve))
            {
                IsValid = false;
                return false;
            }

            // Flatness is tested against the active document's absolute tolerance, then membership
            // of the given plane against a fixed 0.0001.
            if (!outlineCurve.IsPlanar(RhinoDoc.ActiveDoc.ModelAbsoluteTolerance))
            {
                IsValid = false;
                return false;
            }

            if (!outlineCurve.IsInPlane(curvePlane, 0.0001))
            {
                IsValid = false;
                return false;
            }

            // A copy is transformed, so the caller's curve stays where it is.
            Curve outlineCurveClone = outlineCurve.DuplicateCurve();
            // PlaneToPlane maps curvePlane's origin to the world origin and its axes to world X
            // and Y, so a point 2 units along curvePlane's X axis ends at (2, 0, 0).
            Plane target = Plane.WorldXY; // force curve to be in XY plane

            if (!outlineCurveClone.Transform(Transform.PlaneToPlane(curvePlane, target)))
            {
                IsValid = false;
                return false;
            }

            OutlineCurve = outlineCurveClone;
            // Validity is then decided from the stored outline and LOD, so a success here can
            // still leave IsValid false, for example with LevelOfDetail.None.
            _ = CheckIfValid();
            return true;
        }

        public bool SetInnerCurve(Curve innerCurve, Plane curvePlane)
        {
            List<Curve> curves = new List<Curve>() { innerCurve };
            return SetInnerCurve(curves, curvePlane);
        }

        public bool SetInnerCurve(List<Curve> innerCurves, Plane curvePlane)
        {
            // IsValid is first reset from the outline and LOD; only the four shape checks below
            // clear it again.
            CheckIfValid();
            bool isValid = true;

            for (int i = 0; i < innerCurves.Count; i++)
            {
                Curve curve = innerCurves[i].DuplicateCurve();

                // A failed shape check stops the loop, so later curves in the list are neither
                // checked nor added.
                if (!curve.IsClosed)
                {
                    isValid = false;
                    IsValid = false;
                    break;
                }

                if (IsSelfIntersecting(curve))
                {
                    isValid = false;
                    IsValid = false;
                    break;
                }

                if (!curve.IsPlanar(0.001))
                {
                    isValid = false;
                    IsValid = false;
                    break;
                }

                if (!curve.IsInPlane(curvePlane, 0.001))
                {
                    isValid = false;
                    IsValid = false;
                    break;
                }
                Plane target = Plane.WorldXY; // force curve to be in XY plane
                // A copy of the caller's curve is moved to world XY.
                curve.Transform(Transform.PlaneToPlane(curvePlane, target));

                // Crossing the outline or a kept hole only drops this curve and makes the result
                // false; IsValid is left alone and later curves are still tried.
                CurveIntersections intersects = Intersection.CurveCurve(OutlineCurve, curve, 1e-12, 1e-12);
                if (intersects.Count > 0)
                {
                    isValid = false;
                }
                else
                {
                    bool foundIntersect = false;
                    for (int j = 0; j < InnerCurves.Count; j++)
                    {
                        CurveIntersections tempIntersects = Intersection.CurveCurve(InnerCurves[j], curve, 1e-12, 1e-12);
                        if (tempIntersects.Count > 0)
                        {
                            isValid = false;
                            foundIntersect = true;
                            break;
                        }
                    }
                    if (!foundIntersect)
                    {
                        // Kept holes are the relocated copies, so later curves in the same call
                        // are also tested against them.
                        InnerCurves.Add(curve);
                    }
                }
            }
            return isValid;
        }

        public Brep SectionBrep()
        {
            if (IsVolumetricProfile())
            {
                // The outline and its holes are expected to form one planar face with inner loops;
                // zero or several faces give null.
                Brep[] breps = Brep.CreatePlanarBreps(AllCurves(), 1e-12);
                if (breps == null || breps.Length != 1)
                {
                    return null;
                }
                return breps[0];
            }
            else
                return null;
        }

        public List<Curve> AllCurves()
        {
            List<Curve> returnCurves = new List<Curve>();
            if (IsValid)
            {
                returnCurves.Add(OutlineCurve);
                if (InnerCurves.Count != 0)
                {
                    returnCurves.AddRange(InnerCurves);
                }
            }
            return returnCurves;
        }

        public Curve GetBoundingRectangle(Plane plane, out Box bx)
        {
            // bb is in the plane's own coordinates while bx is the oriented world box, so the
            // returned curve lies in plane coordinates.
            var bb = OutlineCurve.GetBoundingBox(plane, out bx);
            if (bb.IsValid)
            {
                var boxEdges = bb.GetEdges();

                var curve = Curve.JoinCurves(boxEdges.Select(e => e.ToNurbsCurve()));
                if (curve == null)
                    return null;

                // Only the first joined curve is used, and only when the edges closed into a loop.
                if (curve[0].IsClosed)
                    return curve[0];
            }

            return null;
        }

        public void ClearAllCurves()
        {
            // With no outline, IsVolumetricProfile returns false and CheckIfValid fails.
            OutlineCurve = null;
            InnerCurves = new List<Curve>();
        }

        private bool CheckIfValid()
        {
            // A member is invalid with no outline or with LevelOfDetail.None; an open outline only
            // fails at Full, so at another level it still passes.
            bool isValid = true;
            if (OutlineCurve == null)
            {
                isValid = false;
            }
            else if (LOD == LevelOfDetail.None)
            {
                isValid = false;
            }
            else if (!IsVolumetricProfile() && LOD == LevelOfDetail.Full)
            {
                isValid = false;
            }
            IsValid = isValid;
            return isValid;
        }

        public bool IsVolumetricProfile()
        {
            if (OutlineCurve != null && OutlineCurve.IsClosed)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Populates a <see cref="T:System.Runtime.Serialization.SerializationInfo" /> with the data needed to serialize the target object.
        /// </summary>
        /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo" /> to populate with data.</param>
        /// <param name="context">The destination (see <see cref="T:System.Runtime.Serialization.StreamingContext" />) for this serialization.</param>
        /// <exception cref="T:System.Security.SecurityException">The caller does not have the required permission.</exception>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Keys match the names read by the deserializing constructor.
            info.AddValue("lod", LOD);
            info.AddValue("outlineCurve", OutlineCurve);
            info.AddValue("innerCurves", InnerCurves);
            info.AddValue("isValid", IsValid);
        }
    }
}
