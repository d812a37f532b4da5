/*
 * Wraps an ElementBase as Grasshopper geometric data that either carries the element and its
 * placement plane itself or refers to a Rhino block instance by id. Preview, bounding box and bake
 * all use the element's block geometry. That geometry is scaled from the element's unit system to
 * the active document's units, then placed on the element plane by xForm. Preview data is built
 * lazily on the first draw or bounding-box query and cached in PreviewDatas_P3D. Each instance
 * subscribes to ApeDefinitionTable.Modified so that OnElementModified runs when definitions
 * change. A referenced goo holds only the block id until LoadGeometry turns it into an element and
 * plane.
 */
using ApeCommon.Data.Tables;
using ApeCommon.Elements;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using GH_IO.Serialization;
using GH_IO.Types;
using GH_Plane = GH_IO.Types.GH_Plane;
using Soltavex.Ape.CommonUtils;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ApeCommon.Grasshopper.Goo
{
    public abstract partial class ApeGeometricGoo<T> : GH_GeometricGoo<T>, IGH_BakeAwareData, IGH_PreviewData, IApeGeometricGoo where T : ElementBase
    {

        #region Properties

        /// <summary>
        /// Faster than getting them from GH/Rhino docs
        /// </summary>
        protected Guid blockID = Guid.Empty;
        /// <summary>
        /// Placement of the element in the model, set by the element constructor, by LoadGeometry
        /// from the block transform, or by Read.
        /// </summary>
        protected Plane elementPlane;
        protected string whyNotValid = "";
        /// <summary>
        /// When true, BakeGeometry adds nothing to the document.
        /// </summary>
        protected bool runRestricted;

        public bool RunRestricted => runRestricted;
        bool IApeGeometricGoo.RunRestricted { get => runRestricted; set { } }

        public Plane ElementPlane => elementPlane;


        /// <summary>
        /// Factor from the element's unit system to the active document's model units; for an
        /// element in millimeters and a document in meters it is 0.001.
        /// </summary>
        protected double scaleFactor => RhinoMath.UnitScale(Value.ElementUnitSystem, RhinoDoc.ActiveDoc.ModelUnitSystem);
        protected Transform xForm
        {
            get
            {
                // A zero factor would collapse all geometry to a point, so in that case only the
                // plane mapping is applied.
                if (scaleFactor != 0)
                {
                    // Scales about the world origin in element space first, then maps world XY onto the
                    // element plane.
                    return Rhino.Geometry.Transform.PlaneToPlane(Plane.WorldXY, elementPlane) * Rhino.Geometry.Transform.Scale(Point3d.Origin, scaleFactor);
                }
                else
                {
                    return Rhino.Geometry.Transform.PlaneToPlane(Plane.WorldXY, elementPlane);
                }
            }
        }
        public override Guid ReferenceID { get => blockID; set => blockID = value; }
        public override T Value { get => m_value; set => m_value = value; }
        public override BoundingBox Boundingbox => GetBoundingBox();

        protected List<IGH_PreviewData> PreviewDatas_P3D { get; set; } = new List<IGH_PreviewData>();

        public override bool IsValid => CheckValidity();
        public override string IsValidWhyNot => whyNotValid;

        public BoundingBox ClippingBox => Boundingbox;
        public override bool IsGeometryLoaded => m_value != null;

        #endregion

        #region Constructors

        public ApeGeometricGoo() : base()
        {
            RegisterEvents();
        }

        /// <summary>
        /// Loads the element if needed, so preview and bake can use it straight away.
        /// </summary>
        public ApeGeometricGoo(T t, Plane elementPlane, bool runRestricted) : base()
        {
            this.m_value = t;
            this.runRestricted = runRestricted;

            if (!m_value.Loaded)
            {
                m_value.Load();
            }

            this.elementPlane = elementPlane;
            RegisterEvents();
            
        }

        /// <summary>
        /// Holds only the block id; the element stays unset until LoadGeometry finds the block and
        /// builds the element from it.
        /// </summary>
        public ApeGeometricGoo(InstanceObject block, bool runRestricted) : base()
        {
            this.blockID = block.Id;
            this.runRestricted = runRestricted;
            RegisterEvents();
        }

        #endregion


        #region Methods

        // Event registration
        private void RegisterEvents()
        {
            // The static event holds the goo only weakly, so goo that Grasshopper lets go of can be
            // collected; the handler of a collected goo removes itself at the next modification.
            var goo = new WeakReference<ApeGeometricGoo<T>>(this);
            // Declared before it is assigned so the lambda can refer to itself when unsubscribing.
            ApeDefinitionTable.OnModifyHandler handler = null;
            handler = (sender, e) =>
            {
                if (goo.TryGetTarget(out var target)) target.OnElementModified(sender, e);
                else ApeDefinitionTable.Modified -= handler;
            };
            ApeDefinitionTable.Modified += handler;
        }

        public override bool LoadGeometry()
        {
            return base.LoadGeometry();
        }

        public override bool LoadGeometry(RhinoDoc doc)
        {
            var block = RhinoDoc.ActiveDoc.Objects.Find(this.ReferenceID) as InstanceObject;
            if (block != null)
            {
                m_value = GetFromBlock(block);

                // When no element can be built from the block, the reference is dropped and caches
                // are cleared, so the goo no longer refers to that block.
                if (m_value == null)
                {
                    this.blockID = Guid.Empty;
                    ClearCaches();
                    return false;
                }

                if (!m_value.Loaded)
                {
                    m_value.Load();
                }

                // The element plane is world XY carried by the block's insertion transform; a
                // block inserted at (10,0,0) and turned 90° about Z gives origin (10,0,0) with the
                // X axis along world Y.
                this.elementPlane = Plane.WorldXY;
                elementPlane.Transform(block.InstanceXform);

                return true;


            }
            return false;
        }

        public override BoundingBox GetBoundingBox(Transform xform)
        {
            BoundingBox bbox = Boundingbox;
            bbox.Transform(xform);
            return bbox;
        }

        /// <summary>
        /// Unites the clipping boxes of all cached preview items, building them first if none
        /// exist; with no previewable geometry the result is BoundingBox.Empty.
        /// </summary>
        protected virtual BoundingBox GetBoundingBox()
        {
            if (PreviewDatas_P3D.Count == 0)
            {
                SetPreviewData();
            }

            BoundingBox bbox = BoundingBox.Empty;
            if (PreviewDatas_P3D.Count > 0)
            {
                foreach (IGH_PreviewData pData in PreviewDatas_P3D)
                {
                    bbox.Union(pData.ClippingBox);
                }
            }
            return bbox;


        }

        protected abstract bool CheckValidity();

        /// <summary>
        /// Bakes a copy of the element placed by xForm and reports its id; a restricted goo returns
        /// false with an empty id.
        /// </summary>
        public bool BakeGeometry(RhinoDoc doc, ObjectAttributes att, out Guid obj_guid)
        {
            obj_guid = Guid.Empty;

            if (runRestricted)
                return false;

            obj_guid = Value.Copy().AddToDocument(doc, xForm, att, ApeDefinitionTable.GetIDefIndex, null);

            return true;
        }

        /// <summary>
        /// Both draw methods share the lazily built cache, so whichever runs first pays for
        /// SetPreviewData.
        /// </summary>
        public void DrawViewportWires(GH_PreviewWireArgs args)
        {
            if (PreviewDatas_P3D.Count == 0)
            {
                SetPreviewData();
            }

            foreach (var data in PreviewDatas_P3D)
            {
                data?.DrawViewportWires(args);
            }
        }
        public void DrawViewportMeshes(GH_PreviewMeshArgs args)
        {
            if (PreviewDatas_P3D.Count == 0)
            {
                SetPreviewData();
            }
            foreach (var data in PreviewDatas_P3D)
            {
                data?.DrawViewportMeshes(args);
            }

        }

        /// <summary>
        /// This is heavy, rebuilds geometry every time.
        /// </summary>
        protected virtual void SetPreviewData()
        {
            // The attributes returned alongside the geometry are discarded; only the geometry is
            // previewed.
            Value.GetGeometryForBlock(RhinoDoc.ActiveDoc, out List<GeometryBase> geometriesToPreview, out List<ObjectAttributes> _);

            PreviewDatas_P3D = new List<IGH_PreviewData>();
            // Duplicating first means the transform below acts on the copy rather than on the
            // geometry in the returned list.
            foreach (var x in geometriesToPreview.Select(x => GH_Convert.ToGeometricGoo((object)x.Duplicate())).ToList())
            {
                //we have to do it this way for breps, or they will come out wonky
                if (x is var geo && x != null)
                {
                    geo.Transform(xForm);
                    // Only converted items that can draw themselves are cached; the rest are
                    // dropped.
                    if ((x as IGH_PreviewData) is var iPreviewData && iPreviewData != null)
                    {
                        PreviewDatas_P3D.Add(iPreviewData);
                    }
                }
            }
        }

        /// <summary>
        /// A referenced goo stores just the block id, while a standalone one stores its plane and
        /// the element as bytes; Read mirrors this split.
        /// </summary>
        public override bool Write(GH_IWriter writer)
        {
            if (IsReferencedGeometry)
            {
                writer.SetGuid("BlockID", blockID);
            }
            else
            {
                writer.SetPlane("ElementPlane", GetGH_Plane(elementPlane));
                writer.SetByteArray("Element", General.ConvertToBytes(m_value));
            }
            return true;
        }

        public override bool Read(GH_IReader reader)
        {
            Guid thisGuid = Guid.Empty;
            // A stored block id marks a referenced goo, so plane and element are left for
            // LoadGeometry to resolve.
            if (reader.TryGetGuid("BlockID", ref thisGuid))
            {
                this.blockID = thisGuid;
                return true;
            }

            GH_Plane ghPlane = GetGH_Plane(Plane.WorldXY);
            reader.TryGetPlane("ElementPlane", ref ghPlane);
            elementPlane = GetPlaneFromGH_Plane(ghPlane);

            TryReadElement(reader);

            return true;
        }

        /// <summary>
        /// Stores the origin and the X and Y axes only; the Z axis isn't kept.
        /// </summary>
        private static GH_Plane GetGH_Plane(Plane plane)
        {
            return new GH_Plane(
               plane.Origin.X,
               plane.Origin.Y,
               plane.Origin.Z,
               plane.XAxis.X,
               plane.XAxis.Y,
               plane.XAxis.Z,
               plane.YAxis.X,
               plane.YAxis.Y,
               plane.YAxis.Z
               );
        }

        /// <summary>
        /// Rebuilds the plane from the origin and the two axes, and the Plane constructor derives
        /// the normal from them.
        /// </summary>
        private static Plane GetPlaneFromGH_Plane(GH_Plane ghplane)
        {
            var origin = GetPoint3D(ghplane.Origin);
            var x = new Vector3d(GetPoint3D(ghplane.XAxis));
            var y = new Vector3d(GetPoint3D(ghplane.YAxis));
            return new Plane(origin, x, y);
        }



        private static Point3d GetPoint3D(GH_Point3D point)
        {
            return new Point3d(point.x, point.y, point.z);
        }

        #endregion


    }
}
