/*
 * Wraps a 2D section profile, an outline curve with holes, as a block element whose geometry is
 * stored per level of detail in a Profile2DMemberCollection. Constructors build one
 * Profile2DMember from the input curves and a base plane, and CurrentLOD selects which member the
 * curve, block, rectangle and geometry methods read. The bounding rectangle is computed lazily
 * from the current member and cached. The level of detail, members and rectangle are written and
 * read back through named ISerializable entries, while editing, UI adapters and Grasshopper
 * wrappers go to companion types.
 */
using ApeCommon.Adapters;
using ApeCommon.Elements;
using ApeCommon.Permission;
using Soltavex.Ape.CommonUtils;
using Soltavex.Ape.RhinoUtils.Extensions;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Profiles.Core.Profile
{
    [Serializable]
    public class Profile2D : ElementBase
    {
        public Profile2DMemberCollection Members { get; private set; } = new Profile2DMemberCollection();
        public LevelOfDetail CurrentLOD { get; private set; }
        public override bool Loaded { get => true; protected set => base.Loaded = value; }
        /// <summary>
        /// Null when no member carries CurrentLOD, which callers below either test for or must rule
        /// out.
        /// </summary>
        public Profile2DMember CurrentMember => Members.FindMember(CurrentLOD);

        /// <summary>
        /// Starts as Unset, which is not valid, so the first read of ProfileRectangle computes it;
        /// a valid rectangle restored by deserialization is reused as is.
        /// </summary>
        private Rectangle3d profileRectangle = Rectangle3d.Unset;
        public Rectangle3d ProfileRectangle
        {
            get
            {
                if (!profileRectangle.IsValid)
                {
                    SetRectangle();
                }
                return profileRectangle;
            }
        }

        public Profile2D()
        {
        }

        public Profile2D(Curve outlineCurve, List<Curve> innerCurves, LevelOfDetail lod)
        {
            // AreaMassProperties.Compute can return null for an open or degenerate curve, in
            // which case no member is added.
            AreaMassProperties amp = AreaMassProperties.Compute(outlineCurve);
            Point3d plineCen = amp?.Centroid ?? Point3d.Unset;
            CurrentLOD = lod;
            if (amp != null && outlineCurve.TryGetPlane(out Plane plane))
            {
                // The box is oriented to the curve's own plane, and its axes recentred on the area
                // centroid become the base plane; the member then moves the outline so that
                // centroid lands on the world origin.
                outlineCurve.GetBoundingBox(plane, out Box bx);

                BaseBlockPlane = new Plane(plineCen, bx.Plane.XAxis, bx.Plane.YAxis);
                Profile2DMember member = new Profile2DMember(lod, outlineCurve, innerCurves, BaseBlockPlane);
                Members.Add(member);
            }
        }

        public Profile2D(Curve outlineCurve, List<Curve> innerCurves, Plane basePlane, LevelOfDetail lod = LevelOfDetail.Full)
        {
            CurrentLOD = lod;
            BaseBlockPlane = basePlane;

            Profile2DMember member = new Profile2DMember(lod, outlineCurve, innerCurves, BaseBlockPlane);
            // This constructor rejects a member that fails validation, such as one with a hole
            // crossing the outline.
            if (!member.IsValid)
            {
                throw new ArgumentException("Invalid inputs");
            }
            Members.Add(member);
        }

        public Profile2D(SerializationInfo info, StreamingContext sc) : base(info, sc)
        {
            // Entries are matched by name, so unknown keys are ignored and a missing one leaves
            // the field at its default.
            SerializationInfoEnumerator enumerator = info.GetEnumerator();

            while (enumerator.MoveNext())
            {
                SerializationEntry entry = enumerator.Current;
                switch (entry.Name)
                {
                    case "currentLOD":
                        CurrentLOD = General.GetValue<LevelOfDetail>(info, entry.Name);
                        break;
                    case "members":
                        Members = General.GetValue<Profile2DMemberCollection>(info, entry.Name);
                        break;
                    case "rectangle":
                        profileRectangle = General.GetValue<Rectangle3d>(info, entry.Name);
                        break;
                }
            }
        }

        public List<Curve> AllCurves()
        {
            return AllCurves(CurrentLOD);
        }

        private void SetRectangle()
        {
            // The outline is boxed in the base plane, so for a flat curve the box has zero height
            // and its corners repeat in pairs.
            CurrentMember.OutlineCurve.GetBoundingBox(BaseBlockPlane, out Box bx);
            List<Point3d> corners = new List<Point3d>(bx.GetCorners());
            List<Line> lines = new List<Line>();
            // Lines from corner 0 to the other seven cover box edges and diagonals; zero-length
            // ones are invalid and dropped, and the longest left reaches the opposite corner. For
            // a 4 by 3 outline the candidates are 4, 3 and 5 long, so the 5-long diagonal's ends
            // span the rectangle.
            for (int i = 1; i < corners.Count; i++)
            {
                lines.Add(new Line(corners[0], corners[i]));
            }
            var line = new Line();
            line =
                lines
                .Where(x => x.IsValid)
                .OrderByDescending(x => x.Length)
                .FirstOrDefault();

            profileRectangle = new Rectangle3d(BaseBlockPlane, line.From, line.To);
        }

        public List<Curve> AllCurves(LevelOfDetail levelOfDetail)
        {
            // Returns the current member's outline first, then its holes; empty when there is no
            // valid current member.
            List<Curve> returnCurves = new List<Curve>();

            if (CurrentMember != null && CurrentMember.IsValid)
            {
                returnCurves.Add(CurrentMember.OutlineCurve);
                if (CurrentMember.InnerCurves.Count != 0)
                {
                    returnCurves.AddRange(CurrentMember.InnerCurves);
                }
            }
            return returnCurves;
        }

        public override string GetBlockNameRoot()
        {
            // An unnamed or whitespace-named profile gets "Profile 2D--" followed by its Id.
            return (!string.IsNullOrWhiteSpace(Name) ? Name : "Profile 2D") + "--" + Id;
        }

        public override void GetGeometryForBlock(RhinoDoc doc, out List<GeometryBase> geometryBases, out List<ObjectAttributes> attributes)
        {
            geometryBases = new List<GeometryBase>();
            attributes = new List<ObjectAttributes>();
            if (CurrentMember != null && CurrentMember.IsValid)
            {
                // All block curves go on the APEDefinitions layer, created black when missing; if
                // creating it returns null, the document's current layer is used.
                var docLayerIndex = doc.Layers.FindByFullPath("APEDefinitions", -1);
                Layer currentLayer;

                if (docLayerIndex != -1)
                {
                    currentLayer = doc.Layers[docLayerIndex];
                }
                else
                {
                    currentLayer = doc.Layers.AddLayerByFullPath("APEDefinitions", System.Drawing.Color.Black, true, false) ??
                    doc.Layers.CurrentLayer;
                }

                geometryBases.Add(CurrentMember.OutlineCurve);
                attributes.Add(new ObjectAttributes() { LayerIndex = currentLayer.Index });

                foreach (var curve in CurrentMember.InnerCurves)
                {
                    geometryBases.Add(curve);
                    attributes.Add(new ObjectAttributes() { LayerIndex = currentLayer.Index });
                }
            }
        }

        public override bool HasGlobalInputs()
        {
            return false;
        }

        protected override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // These keys must match the names switched on in the deserializing constructor.
            info.AddValue("currentLOD", CurrentLOD);
            info.AddValue("members", Members);
            info.AddValue("rectangle", profileRectangle);
        }

        public static Profile2D Create(Curve outlineCurve, List<Curve> innerCurves, Plane plane, LevelOfDetail levelOfDetail)
        {
            return new Profile2D(outlineCurve, innerCurves, plane, levelOfDetail);
        }

        public override IUIAdapter CreateAdapter(RhinoDoc doc, Guid blockID)
        {
            // e is null when the id does not resolve to a block instance.
            InstanceObject e = doc.Objects.Find(blockID) as InstanceObject;
            return new Adapters.ProfileSectionAdapter(this, e);
        }

        public override IEditPermissions GetEditPermissions()
        {
            return new Profile2DEditPermissions(this);
        }

        public override System.Collections.Generic.List<Rhino.Geometry.GeometryBase> GetCurrentGeometry()
        {
            // Needs a non-null CurrentMember; its IsValid flag is not consulted here.
            List<Rhino.Geometry.GeometryBase> curves = new List<Rhino.Geometry.GeometryBase>() { CurrentMember.OutlineCurve };
            curves.AddRange(CurrentMember.InnerCurves);
            return curves;
        }

        public override System.Collections.Generic.List<Rhino.Geometry.GeometryBase> GetRawGeometry()
        {
            return GetCurrentGeometry();
        }

        public override IApeGeometricGoo GetApeGeometryGoo(Plane orientation, bool runRestricted)
        {
            return new Profiles.Core.Grasshopper.Section2DGoo(this, orientation, runRestricted);
        }
    }
}
