/*
 * Models a profile as a serializable element that extrudes a 2D section between a start and an end
 * miter plane. The axis is realigned through the section rectangle centre, and per-end X and Y
 * miter angles in degrees are derived from the plane normals. Setting a miter plane re-extrudes
 * and recomputes features; setting an angle or the axis length builds a new miter plane, which
 * takes the same path. ComputeFeatures subtracts each valid cutter from the raw solid to give the
 * final geometry, and it records which faces the cuts created so that GetNonCutFaces and
 * GetClosestPlane can skip them. The file also holds an edit permission check by feature bundle, a
 * wrapper that forwards the miter and length properties, and a type mapper that supplies a fixed
 * type name.
 */
using ApeCommon;
using ApeCommon.Adapters;
using ApeCommon.Elements;
using ApeCommon.Elements.Features;
using ApeCommon.Permission;
using Grasshopper.Kernel.Types;
using Profiles.Core.Grasshopper;
using Profiles.Core.Profile;
using Profiles.Core.Profile.Adapters;
using Soltavex.Ape.CommonUtils;
using Soltavex.Ape.RhinoUtils.Utilities;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.UI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace Profiles.Core.Profile
{
    [Serializable()]
    public class Profile3D : ElementBase, ISerializable
    {
        /// <summary>
        /// This is the extruded solid before any cutter is applied. ComputeFeatures always starts
        /// from it, so cuts never pile up across recomputes.
        /// </summary>
        public Brep RawGeometry { get; protected set; }
        public Brep FinalGeometry { get; protected set; }
        private Profile2D profileSection;
        public Profile2D ProfileSection { 
            get => profileSection; 
            set => profileSection = value; 
        }

        /// <summary>
        /// These are face indices into FinalGeometry for faces made by accepted cuts. They are
        /// rebuilt in full by every ComputeFeatures run and restored as stored on deserialization.
        /// </summary>
        private int[] FaceIndicesCreatedFromCuts { get; set; }


        /// <summary>
        /// The constructor and ReAlignAxisAndPlanes write these fields directly.
        /// ReAlignAxisAndPlanes must do so because the property setters call ExtrudeProfile, which
        /// calls it again.
        /// </summary>
        private Plane miterStart;
        private Plane miterEnd;
        
        public Plane MiterStartPlane { get => miterStart; 
            set 
            { 
                // An invalid plane marks the whole profile invalid and keeps the previous plane.
                // The geometry is not rebuilt in that case.
                if (!value.IsValid) { IsValid = false; return; }

                miterStart = value;
                // The order matters: the extrusion gives the raw solid and the axis, features then
                // cut that solid, and only this end's two angles are refreshed.
                ExtrudeProfile();
                ComputeFeatures();
                GetMiterStartXAngle();
                GetMiterStartYangle();
            }  
        }
        public Plane MiterEndPlane { get => miterEnd; 
            set 
            { 
                if (!value.IsValid) { IsValid = false; return; }
                miterEnd = value;
                ExtrudeProfile();
                ComputeFeatures();
                GetMiterEndXAngle();
                GetMiterEndYangle();
            }
        }

        public Line Axis { get; private set; }

        private double miterStartXAngle;
        private double miterStartYAngle;
        private double miterEndXAngle;
        private double miterEndYAngle;

        public double MiterStartXAngle 
        {
            // Angles are stored unrounded but read to three decimals. The plane builders read
            // these rounded values as the angle to keep.
            get => Math.Round(miterStartXAngle, 3);
            set
            {
                // The new start plane keeps the current start Y angle. When the two construction
                // planes do not intersect, the result is Unset and the miter stays as it was.
                Plane p = GetXAngledPlane(value, Axis.From);
                if (p.IsValid)
                {
                    MiterStartPlane = p;
                }
            }
        }
        public double MiterStartYAngle
        {
            get => Math.Round(miterStartYAngle, 3);
            set
            {
                // This mirrors the X setter: the start X angle is kept, and an Unset result is
                // ignored.
                Plane p = GetYAngledPlane(value, Axis.From);
                if (p.IsValid)
                {
                    MiterStartPlane = p;

                }
            }
        }
        public double MiterEndXAngle
        {
            get => Math.Round(miterEndXAngle, 3);
            set
            {
                // As at the start, only a valid result is applied, so planes that do not
                // intersect leave the end miter unchanged.
                Plane p = GetXAngledPlane(value, Axis.To);
                if (p.IsValid)
                {
                    MiterEndPlane = p;
                }
            }
        }

        public double MiterEndYAngle
        {
            get => Math.Round(miterEndYAngle, 3);
            set
            {
                // A Y angle at the end is built at Axis.To and keeps the end X angle.
                Plane p = GetYAngledPlane(value, Axis.To);
                if (p.IsValid)
                {
                    MiterEndPlane = p;
                }
            }
        }
        public double AxisLength
        {
            get => Math.Round(Axis.Length, 3);
            set
            {
                // The move is the current rounded length minus the requested length. With a length
                // of 1000 and a request of 800, MoveEndMiter(200) moves the end plane 200 back
                // toward the start.
                MoveEndMiter(AxisLength - value);
            }
        }

        internal void MoveEndMiter(double distance)
        {
            // A positive distance moves the end plane against the axis direction and shortens the
            // profile. A negative distance lengthens it.
            Plane p = miterEnd;
            Vector3d vector3D = Axis.Direction;
            vector3D.Unitize();
            p.Translate(vector3D * -distance);
            MiterEndPlane = p;
        }

        public double MaxLength
        {
            get => Math.Round(GetMaxLength(), 3);
        }

        private double GetMaxLength()
        {
            // The bounding box is aligned to the section's BaseBlockPlane. Only edges parallel or
            // antiparallel to the axis count, with the angle rounded to six decimals before it is
            // compared with 0 and π.
            BoundingBox boundingBox = FinalGeometry.GetBoundingBox(ProfileSection.BaseBlockPlane);
            List<Line> lines = new List<Line>();

            foreach (var edge in boundingBox.GetEdges())
            {
                double angle = Math.Round(Vector3d.VectorAngle(edge.Direction, Axis.Direction), 6);
                if (angle == 0 || angle == Math.Round(Math.PI, 6))
                {
                    lines.Add(edge);
                }
            }

            // The longest matching edge is returned. If no box edge lines up with the axis, the
            // empty sequence gives 0.
            return lines.Select(x => x.Length).OrderByDescending(x => x).FirstOrDefault();
           
        }

        #region Constructors

        public override bool Loaded
        {
            // The getter always reports true, whatever the setter passes on to the base.
            get => true;
            protected set => base.Loaded = value;
        }

        List<ApeFeature> NewAddedFeatures { get; set; } = new List<ApeFeature>();

        /// <summary>
        /// Defaults to opaque black. GetGeometryForBlock uses it as the object colour of the final
        /// solid.
        /// </summary>
        public Color Color { get; set; } = Color.FromArgb(255, 0, 0, 0);

        /// <summary>
        /// These are the "!" dots at the origins of invalid cutters. ComputeFeatures clears and
        /// refills them, and GetGeometryForBlock adds them in red.
        /// </summary>
        List<TextDot> invalidFeatures = new List<TextDot>();

        public Profile3D()
        {

        }
        /// <summary>
        /// The miter fields are set without going through the setters, so the profile is extruded
        /// only once. Features are not computed here, so FinalGeometry stays null until
        /// ComputeFeatures runs.
        /// </summary>
        internal Profile3D(Profile2D profileSection, Plane basePlane, Plane miterStart, Plane miterEnd, UnitSystem unitSystem)
        {
            ProfileSection = profileSection;
            this.miterStart = miterStart;
            this.miterEnd = miterEnd;
            this.BaseBlockPlane = basePlane;
            ElementUnitSystem = unitSystem;
            ExtrudeProfile();
        }

        #region Serialization

        /// <summary>
        /// Entries are matched by name. Unknown names are ignored, and a missing name leaves its
        /// member at its default.
        /// </summary>
        internal Profile3D(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            SerializationInfoEnumerator enumerator = info.GetEnumerator();

            while (enumerator.MoveNext())
            {
                SerializationEntry serializationEntry = enumerator.Current;

                switch (serializationEntry.Name)
                {
                    case "profileSection":
                        this.profileSection = General.GetValue<Profile2D>(info, serializationEntry.Name);
                        break;

                    case "miterStart":
                        this.miterStart = General.GetValue<Plane>(info, serializationEntry.Name);
                        break;

                    case "miterEnd":
                        this.miterEnd = General.GetValue<Plane>(info, serializationEntry.Name);
                        break;

                    case "axis":
                        this.Axis = General.GetValue<Line>(info, serializationEntry.Name);
                        break;

                    case "rawGeometry":
                        this.RawGeometry = General.GetValue<Brep>(info, serializationEntry.Name);
                        break;

                    case "finalGeometry":
                        this.FinalGeometry = General.GetValue<Brep>(info, serializationEntry.Name);
                        break;

                    case "faceIndicesCreatedFromCuts":
                        this.FaceIndicesCreatedFromCuts = General.GetValue<int[]>(info, serializationEntry.Name);
                        break;
                }
            }

            // Angles are not serialized; they are derived again from the restored miter planes.
            // Nothing is marked pending, because the final geometry and cut face indices are
            // restored as stored.
            this.CalculateAngles();
            this.ComputePending = false;
        }
        /// <summary>
        /// These keys must match the cases in the deserializing constructor, or the values are
        /// silently skipped on load.
        /// </summary>
        protected override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("profileSection", this.profileSection);
            info.AddValue("miterStart", this.miterStart);
            info.AddValue("miterEnd", this.miterEnd);
            info.AddValue("axis", this.Axis);
            info.AddValue("rawGeometry", this.RawGeometry);
            info.AddValue("finalGeometry", this.FinalGeometry);
            info.AddValue("faceIndicesCreatedFromCuts", this.FaceIndicesCreatedFromCuts);

            
        }

        #endregion
        #endregion

        #region Geometry
        
        internal void ExtrudeProfile()
        {
            // A missing section throws. A failed extrusion only marks the profile invalid and
            // keeps the previous raw geometry and axis.
            if (profileSection == null) { throw new Exception("Profile2D not found"); }
            var extrusion = Extrusions.CreateExtrusion(profileSection.CurrentMember.OutlineCurve, profileSection.CurrentMember.InnerCurves.ToArray(), 2, miterStart, miterEnd);
            if (extrusion == null) { IsValid = false; return; }
            RawGeometry = GetBrepFromExtrusion(extrusion);


            // The axis first runs along the extrusion path. ReAlignAxisAndPlanes then moves it
            // onto the rectangle centre and trims it to the miter planes.
            Axis = new Line(extrusion.PathStart, extrusion.PathEnd);

            ReAlignAxisAndPlanes();
            CalculateAngles();
            IsValid = true;
            
        }
        /// <summary>
        /// This detects whether the miters cross within the section. It checks whether the profile
        /// at the end of the path touches the start miter plane, or the profile at the start
        /// touches the end miter plane. A short profile with steep miters is one such case.
        /// </summary>
        private bool MitersIntersect(Extrusion extrusion)
        {
            Curve extend = extrusion.Profile3d(0, 1);
            Curve extendOpp = extrusion.Profile3d(0, 0);

            var x = Rhino.Geometry.Intersect.Intersection.CurvePlane(extend, new Plane(extrusion.PathStart, extrusion.MiterPlaneNormalAtStart), 0.0001);
            if (x != null && x.Count > 0) { return true; }

            var y = Rhino.Geometry.Intersect.Intersection.CurvePlane(extendOpp, new Plane(extrusion.PathEnd, extrusion.MiterPlaneNormalAtEnd), 0.0001);
            if (y != null && y.Count > 0) { return true; }
            return false;
        }
        private Brep GetBrepFromExtrusion(Extrusion extrusion)
        {
            if (extrusion == null) return null;
            // When the miters cross, the section is extruded between its own rectangle plane moved
            // to the two path ends, which gives a square-ended solid. Each miter plane is then
            // trimmed off that solid.
            if (MitersIntersect(extrusion))
            {
                Plane startPlane = profileSection.ProfileRectangle.Plane;
                Plane endPlane = profileSection.ProfileRectangle.Plane;
                startPlane.Translate(extrusion.PathEnd - startPlane.Origin);
                endPlane.Translate(extrusion.PathStart - endPlane.Origin);

                var extrusionExt = Extrusions.CreateExtrusion(profileSection.CurrentMember.OutlineCurve, profileSection.CurrentMember.InnerCurves.ToArray(), 2,  endPlane, startPlane);
                // If the square-ended extrusion fails, null is returned and RawGeometry becomes
                // null.
                if(extrusionExt == null) { return null; }
                var extrusionBrep = extrusionExt.ToBrep();
                
                // The start normal is negated and the end normal is kept, so the two trims cut
                // from opposite ends. A trim that does not give exactly one piece is skipped, and
                // the brep before it is kept.
                var startTrim = extrusionBrep.Trim(new Plane(extrusion.PathStart, -extrusion.MiterPlaneNormalAtStart), 0.0001);
                if (startTrim != null && startTrim.Length == 1)
                {
                    extrusionBrep = startTrim[0];
                    if (!extrusionBrep.IsSolid) { extrusionBrep = extrusionBrep.CapPlanarHoles(0.0001); }
                }

                var endTrim = extrusionBrep.Trim(new Plane(extrusion.PathEnd, extrusion.MiterPlaneNormalAtEnd), 0.0001);
                if (endTrim != null && endTrim.Length == 1)
                {
                    extrusionBrep = endTrim[0];
                    if (!extrusionBrep.IsSolid) { extrusionBrep = extrusionBrep.CapPlanarHoles(0.0001); }
                }

                return extrusionBrep;
            }
            
            return extrusion.ToBrep();
        }

        /// <summary>
        /// A line runs from the rectangle centre along the axis direction. Because Line(point,
        /// vector) ends at point plus vector, its parameters are in multiples of the axis. The
        /// intersection parameters with each miter plane give the new axis ends.
        /// </summary>
        private void ReAlignAxisAndPlanes()
        {
            var direction = Axis.Direction;
            var planeOrigin = ProfileSection.ProfileRectangle.Center;
            Line line = new Line(planeOrigin, direction);
            double start;
            Rhino.Geometry.Intersect.Intersection.LinePlane(line, miterStart, out start);

            double end;
            Rhino.Geometry.Intersect.Intersection.LinePlane(line, miterEnd, out end);

            Point3d pointStart = line.PointAt(start);
            Point3d pointEnd = line.PointAt(end);

            Axis = new Line(pointStart, pointEnd);

            // The miter planes are rebuilt at the new axis ends with the same normals. Their
            // in-plane X and Y axes come from the Plane constructor, not from the old planes.
            miterStart = new Plane(pointStart, miterStart.Normal);
            miterEnd = new Plane(pointEnd, miterEnd.Normal);

        }

        private void CalculateAngles()
        {
            GetMiterStartXAngle();
            GetMiterStartYangle();
            GetMiterEndXAngle();
            GetMiterEndYangle();
        }

        /// <summary>
        /// The X angle is the angle of the normal, measured in the world YZ plane from the world Y
        /// axis. It lies between 0 and 360 degrees and is folded to 180 or less, so 270 becomes 90.
        /// A flipped normal therefore gives the same angle, for example 200 and 20.
        /// </summary>
        private void GetMiterStartXAngle()
        {
            if (!IsValid) { return; }
            double relAngle = Vector3d.VectorAngle(Plane.WorldZX.Normal, miterStart.Normal, Plane.WorldYZ);
            miterStartXAngle = RhinoMath.ToDegrees(relAngle);
            if (miterStartXAngle > 180) { miterStartXAngle -= 180; }
        }
        private void GetMiterStartYangle()
        {
            if (!IsValid) { return; }
            // The Y angle works the same way but is measured in the world ZX plane from the world
            // X axis.
            double relAngle = Vector3d.VectorAngle(Plane.WorldYZ.Normal, miterStart.Normal, Plane.WorldZX);
            miterStartYAngle = RhinoMath.ToDegrees(relAngle);
            if (miterStartYAngle > 180) { miterStartYAngle -= 180; }
        }

        private void GetMiterEndXAngle()
        {
            if (!IsValid) { return; }
            double relAngle = Vector3d.VectorAngle(Plane.WorldZX.Normal, miterEnd.Normal, Plane.WorldYZ);
            miterEndXAngle = RhinoMath.ToDegrees(relAngle);
            if (miterEndXAngle > 180) { miterEndXAngle -= 180; }
        }
        private void GetMiterEndYangle()
        {
            if (!IsValid) { return; }
            double relAngle = Vector3d.VectorAngle(Plane.WorldYZ.Normal, miterEnd.Normal, Plane.WorldZX);
            miterEndYAngle = RhinoMath.ToDegrees(relAngle);
            if (miterEndYAngle > 180) { miterEndYAngle -= 180; }
        }

        /// <summary>
        /// Two planes through the origin start with the BaseBlockPlane normal. One is turned by the
        /// new angle about world X, the other by the kept angle about world Y. Their intersection
        /// line becomes the miter normal. When the two planes end up parallel, for example both
        /// angles 0, there is no line and Unset is returned.
        /// </summary>
        private Plane GetXAngledPlane(double angleInDegrees, Point3d origin)
        {
            double angleInRadians = RhinoMath.ToRadians(angleInDegrees);
            // Both the X and Y plane builders keep the other angle of the miter they build: the
            // end miter's when the origin is the axis end.
            double yangleInRadians = RhinoMath.ToRadians(origin == Axis.To ? MiterEndYAngle : MiterStartYAngle);
            Plane plane1 = new Plane(origin, ProfileSection.BaseBlockPlane.Normal);
            plane1.Rotate(angleInRadians, Plane.WorldYZ.Normal, origin);
            Plane plane2 = new Plane(origin, ProfileSection.BaseBlockPlane.Normal);
            plane2.Rotate(yangleInRadians, Plane.WorldZX.Normal, origin);
            
            Rhino.Geometry.Line result = new Line();
            if (Rhino.Geometry.Intersect.Intersection.PlanePlane(plane1,plane2, out result))
                return new Plane(origin, result.Direction);
            else
                return Rhino.Geometry.Plane.Unset;

        }
        private Plane GetYAngledPlane(double angleInDegrees, Point3d origin)
        {
            double angleInRadians = RhinoMath.ToRadians(angleInDegrees);
            // Here the roles swap: the new angle turns about world Y and the kept X angle turns
            // about world X.
            double xangleInRadians = RhinoMath.ToRadians(origin == Axis.To ? MiterEndXAngle : MiterStartXAngle);
            Plane plane1 = new Plane(origin, ProfileSection.BaseBlockPlane.Normal);
            plane1.Rotate(angleInRadians, Plane.WorldZX.Normal, origin);
            Plane plane2 = new Plane(origin, ProfileSection.BaseBlockPlane.Normal);
            plane2.Rotate(xangleInRadians, Plane.WorldYZ.Normal, origin);

            Rhino.Geometry.Line result = new Line();
            if (Rhino.Geometry.Intersect.Intersection.PlanePlane(plane1, plane2, out result))
                return new Plane(origin, result.Direction);
            else
                return Rhino.Geometry.Plane.Unset;

        }

        /// <summary>
        /// The indices are read from the same FinalGeometry that ComputeFeatures recorded them
        /// from. The list stays consistent only while that geometry has not been replaced since.
        /// </summary>
        public List<Rhino.Geometry.BrepFace> GetNonCutFaces()
        {
            if (FinalGeometry == null)
                return new List<Rhino.Geometry.BrepFace>();

            var nonCutFaces = new List<Rhino.Geometry.BrepFace>();

            for (int i = 0; i < FinalGeometry.Faces.Count; i++)
            {
                int faceIndex = FinalGeometry.Faces[i].FaceIndex;
                if (!FaceIndicesCreatedFromCuts.Contains(faceIndex))
                {
                    nonCutFaces.Add(FinalGeometry.Faces[i]);
                }
            }
            return nonCutFaces;
        }

        /// <summary>
        /// Each non-cut face is duplicated and checked for its closest point. The nearest face
        /// wins, and on a tie the first one found is kept. The plane sits at that point with the
        /// face normal reversed. If there are no faces, Unset is returned.
        /// </summary>
        public Plane GetClosestPlane(Point3d point3D)
        {
            var nonCutFaces = GetNonCutFaces();
            Brep closestBrep = null;
            Point3d closestPoint = Point3d.Unset;
            double closestDist = Double.MaxValue;

            foreach (var face in nonCutFaces)
            {
                Brep brep = face.DuplicateFace(false);
                var point = brep.ClosestPoint(point3D);
                var dist = point3D.DistanceTo(point);

                if (dist < closestDist)
                {
                    closestDist = dist;
                    closestBrep = brep;
                    closestPoint = point;
                }
            }
            if (closestBrep != null)
            {
                closestBrep.Faces[0].ClosestPoint(closestPoint, out double u, out double v);
                var result = closestBrep.Faces[0].NormalAt(u, v);
                result.Reverse();
                return new Plane(closestPoint, result);
            }

            return Plane.Unset;
        }

        #endregion

        #region Features

        public virtual void ComputeFeatures()
        {
            if (!IsValid) { return; }

            HasErrors = false;

            if (FinalGeometry == null)
            {
                FinalGeometry = RawGeometry;
            }

            var newlyAddedCuts = new List<Brep>();

            invalidFeatures.Clear();

            Brep result = RawGeometry;
            List<ApeFeature> failedFeatures = new List<ApeFeature>();
            List<BrepFace> newFaces;

            // Cutters are applied in Features order. An invalid cutter gets a dot and is skipped
            // without counting as an error. A difference that does not give exactly one brep marks
            // the feature as failed and leaves the result unchanged, and later cutters go on from
            // it.
            foreach (var item in Features)
            {
                if (item is Cutter cutter)
                {
                    if (!cutter.IsValid)
                    {
                        TextDot invalidFeature = new TextDot("!", cutter.Plane.Origin);
                        invalidFeatures.Add(invalidFeature);
                        continue;
                    }

                    Brep[] differenceResult = Brep.CreateBooleanDifference(result, cutter.CutterBrep, Instances.Doc.ModelAbsoluteTolerance);

                    if (differenceResult != null && differenceResult.Length == 1)
                    {
                        result = differenceResult[0];
                        newlyAddedCuts.Add(cutter.CutterBrep);
                    }
                    else
                    {
                        failedFeatures.Add(item);
                    }
                }
            }
            newFaces = new List<BrepFace>();
            // FinalGeometry is replaced even when no cut succeeds; it then equals RawGeometry.
            FinalGeometry = result;

            // The faces that each accepted cut made are recorded by their index.
            foreach (var cut in newlyAddedCuts)
            {
                // Cut faces are looked up on the finished geometry, so the indices refer to faces
                // after every accepted cut.
                var intersections = Breps.GetNewlyCreatedCutFaces(FinalGeometry, cut, Instances.Doc.ModelAbsoluteTolerance);
                newFaces.AddRange(intersections);
            }

            HasErrors = failedFeatures.Count > 0;

            FaceIndicesCreatedFromCuts = new int[newFaces.Count];
            for (int i = 0; i < newFaces.Count; i++)
            {
                FaceIndicesCreatedFromCuts[i] = newFaces[i].FaceIndex;
            }

            ComputePending = false;
        }

        #endregion

        #region Document

        public override string GetBlockNameRoot()
        {
            // The section's name is used unless it is null, empty or whitespace.
            if (!string.IsNullOrWhiteSpace(ProfileSection.Name))
                return ProfileSection.Name;
            return "Profile 3D";
        }
        public override void GetGeometryForBlock(Rhino.RhinoDoc doc, out List<GeometryBase> geometryBases, out List<Rhino.DocObjects.ObjectAttributes> attributes)
        {
            geometryBases = new List<GeometryBase>();
            attributes = new List<Rhino.DocObjects.ObjectAttributes>();
            // When the profile is invalid, both lists are returned empty.
            if (!IsValid) return;
            using (new Soltavex.Ape.RhinoUtils.Utilities.UnitContext(doc, ElementUnitSystem))
            {
                // Features are recomputed inside the element's unit context before the geometry is
                // collected. The two lists are kept in step, one attributes entry for each
                // geometry.
                ComputeFeatures();
                var layer = GetStandardLayer(doc);

                // The solid is left out when the section member is invalid. The invalid-cutter
                // dots are still added.
                if (profileSection.CurrentMember.IsValid == true)
                {
                    geometryBases.Add(FinalGeometry);
                    attributes.Add(new ObjectAttributes
                    {
                        LayerIndex = layer.Index,
                        ColorSource = ObjectColorSource.ColorFromObject,
                        ObjectColor = Color
                    });
                }

                foreach (var item in invalidFeatures)
                {
                    geometryBases.Add(item);
                    attributes.Add(new ObjectAttributes
                    {
                        LayerIndex = layer.Index,
                        ColorSource = ObjectColorSource.ColorFromObject,
                        ObjectColor = Color.Red
                    });
                }

            }
        }

        public override List<GeometryBase> GetCurrentGeometry()
        {
            return new List<GeometryBase> { FinalGeometry };
        }
        public override List<GeometryBase> GetRawGeometry()
        {
            return new List<GeometryBase> { RawGeometry };
        }

        public override bool HasGlobalInputs()
        {
            return false;
        }

        #endregion


        #region Public Methods
        /// <summary>
        /// The as-cast gives null if Copy returns anything other than a Profile3D.
        /// </summary>
        public Profile3D CopyProfile3D() => this.Copy() as Profile3D;

        #endregion

        #region Static Methods

        public static Profile3D Create(Profile2D profileSection, Plane basePlane, Plane miterStart, Plane miterEnd, UnitSystem unitSystem)
        {
            return new Profile3D(profileSection, basePlane, miterStart, miterEnd, unitSystem);
        }
        public static Profile3D Create(Profile2D profileSection, Vector3d direction, UnitSystem unitSystem, Plane basePlane)
        {
            // The length is taken from the direction's magnitude. A vector of length 500 gives a
            // profile 500 long.
            return Create(profileSection, direction, direction.Length, unitSystem, basePlane);
        }
        public static Profile3D Create(Profile2D profileSection, Line line, UnitSystem unitSystem, Plane basePlane)
        {
            // Only the line's direction is used. The profile always starts at the world origin,
            // not at the line's start.
            return Create(profileSection, line.Direction, unitSystem, basePlane);
        }
        public static Profile3D Create(Profile2D profileSection, Vector3d direction, double length, UnitSystem unitSystem, Plane basePlane)
        {
            Plane start = Plane.WorldXY;
            Plane end = Plane.WorldXY;
            Vector3d vector3D = new Vector3d(direction);
            // A zero vector cannot be unitized, so the end plane stays on the start plane.
            vector3D.Unitize();
            end.Translate(vector3D * length);

            return new Profile3D(profileSection, basePlane, start, end, unitSystem);
        }

        public override IUIAdapter CreateAdapter(RhinoDoc doc, Guid blockID)
        {
            // If the ID does not find an instance object, the as-cast gives null and the adapter
            // gets a null block.
            InstanceObject block = doc.Objects.Find(blockID) as InstanceObject;

            return new Profile3DAdapter(this, block);
        }
        public override IEditPermissions GetEditPermissions()
        {
            return new Profile3DEditPermissions(this);
        }
        public override IApeGeometricGoo GetApeGeometryGoo(Plane orientation, bool runRestricted)
        {
            return new Profile3DGoo(this, orientation, runRestricted);
        }

        #endregion

    }

    public class Profile3DEditPermissions : EditPermissions<Profile3D>
    {
        public Profile3DEditPermissions(Profile3D t) : base(t)
        {

        }

        protected override void Analyze(Profile3D t)
        {
            FeatureBundle bundle = Instances.SoltavexApePlugin.GetFeatureBundle();
            // Editing is allowed only for the Expert, Standard and Free bundles. Every other
            // bundle is refused.
            EditAllowed = bundle == FeatureBundle.Expert || bundle == FeatureBundle.Standard || bundle == FeatureBundle.Free;
        }

        public override List<string> GetErrorMessages()
        {
            return base.GetErrorMessages();
        }
    }

    
        /// <summary>
        /// Every setter here forwards to Profile3D, so each assignment triggers the same
        /// re-extrusion and feature recompute.
        /// </summary>
        public class Profile3DWrapper
        {
            #region Properties

            private Profile3D Profile3D { get; set; }

            public Plane MiterStartPlane { get => Profile3D.MiterStartPlane; set => Profile3D.MiterStartPlane = value; }
            public Plane MiterEndPlane { get => Profile3D.MiterEndPlane; set => Profile3D.MiterEndPlane = value; }
            public double MiterStartXAngle { get => Profile3D.MiterStartXAngle; set => Profile3D.MiterStartXAngle = value; }
            public double MiterStartYAngle { get => Profile3D.MiterStartYAngle; set => Profile3D.MiterStartYAngle = value; }
            public double MiterEndXAngle { get => Profile3D.MiterEndXAngle; set => Profile3D.MiterEndXAngle = value; }
            public double MiterEndYAngle { get => Profile3D.MiterEndYAngle; set => Profile3D.MiterEndYAngle = value; }
            public double AxisLength { get => Profile3D.AxisLength; set => Profile3D.AxisLength = value; }
            public double MaxLength { get => Profile3D.MaxLength; }
             
            #endregion

            #region Constructors

            public Profile3DWrapper(Profile3D profile3D)
            {
                this.Profile3D = profile3D;
            }

            #endregion

        }


    #region Backward compatibility for Grasshopper
    public class ProfileTypeMapper : ApeCommon.Elements.ITypeMapper
    {
        /// <summary>
        /// The assembly name passes through unchanged. Only the type name is remapped, and it can
        /// be set to a different name.
        /// </summary>
        public string GetNewAssemblyName(string assemblyName) => assemblyName;

        public string TypeName { get; set; } = "AdaptiveProfiles.Profile.Profile3D";

        public string GetNewTypeName() => TypeName;
    }

    #endregion

}
