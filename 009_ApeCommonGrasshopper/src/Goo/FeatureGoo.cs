/*
 * Wraps an ApeFeature as Grasshopper geometric data that can be previewed and transformed but not
 * baked. Preview and bounding box come only from a Cutter's brep, which is converted to drawable
 * goo once and cached in PreviewDatas_feat. Any other feature previews nothing and has an empty
 * box. Transforming works on a copy of the cutter, so the original feature is untouched. Write and
 * Read persist the block id, a 4×4 transform and the feature as bytes.
 */
using ApeCommon.Elements.Features;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Soltavex.Ape.CommonUtils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ApeCommon.Grasshopper.Goo
{
    [Serializable]
    public class FeatureGoo : GH_GeometricGoo<ApeFeature>, IGH_BakeAwareData, IGH_PreviewData
    {

        #region Properties
        /// <summary>
        /// Assigned only by Read and written out again by Write; no other member uses it.
        /// </summary>
        private Transform xForm; 

        /// <summary>
        /// Faster than getting them from GH/Rhino docs
        /// </summary>
        private Guid blockID = Guid.Empty;

        private ApeFeature feature { get; set; }

        /// <summary>
        /// Validity is the feature's own, and a null feature is invalid.
        /// </summary>
        public override bool IsValid => feature != null && feature.IsValid;
        public override Guid ReferenceID { get => blockID; set => blockID = value; }
        public override bool IsGeometryLoaded => m_value != null;

        public override string TypeName => "Feature";

        public override string TypeDescription => "A custom feature to be subtracted from profiles";

        /// <summary>
        /// Value reads and writes the feature property, not the base m_value.
        /// </summary>
        public override ApeFeature Value { get => feature; set => feature = value; }

        public BoundingBox ClippingBox => Boundingbox;

        private List<IGH_PreviewData> PreviewDatas_feat { get; set; } = new List<IGH_PreviewData>();

        
        public override BoundingBox Boundingbox => GetBoundingBox();

        #endregion

        #region Constructors


        public FeatureGoo() : base()
        {

        }

        public FeatureGoo(ApeFeature feature) : base()
        {
            this.feature = feature;
        }

        #endregion


        #region Methods

        /// <summary>
        /// Features are never baked: this returns false with an empty id.
        /// </summary>
        public bool BakeGeometry(RhinoDoc doc, ObjectAttributes att, out Guid obj_guid)
        {
            obj_guid = Guid.Empty;
            return false;
        }

        private void SetPreviewData()
        {
            var geometriesToPreview = GetPreviewGeometry();

            PreviewDatas_feat = new List<IGH_PreviewData>();
            foreach (var x in geometriesToPreview.Select(x => GH_Convert.ToGeometricGoo(x)).ToList())
            {
                if ((x as IGH_PreviewData) is var iPreviewData && iPreviewData != null)
                {
                    PreviewDatas_feat.Add(iPreviewData);
                }
            }
        }

        /// <summary>
        /// Only a Cutter with a brep yields geometry; every other case gives an empty list.
        /// </summary>
        private List<GeometryBase> GetPreviewGeometry()
        {
            if (feature is Cutter cutter)
            {
                if(cutter.CutterBrep != null)
                {
                    return new List<GeometryBase>() { cutter.CutterBrep };
                }
            }
            return new List<GeometryBase>();
        }

        public void DrawViewportWires(GH_PreviewWireArgs args)
        {
            if (PreviewDatas_feat.Count == 0)
            {
                SetPreviewData();
            }

            foreach (var data in PreviewDatas_feat)
            {
                data?.DrawViewportWires(args);
            }
        }
        public void DrawViewportMeshes(GH_PreviewMeshArgs args)
        {
            if (PreviewDatas_feat.Count == 0)
            {
                SetPreviewData();
            }
            foreach (var data in PreviewDatas_feat)
            {
                data?.DrawViewportMeshes(args);
            }

        }

        #region Overrides
        /// <summary>
        /// The new goo wraps the same feature object rather than a copy of it.
        /// </summary>
        public override IGH_Goo Duplicate() => new FeatureGoo(feature);


        public override IGH_GeometricGoo DuplicateGeometry() => new FeatureGoo(feature);


        public override BoundingBox GetBoundingBox(Transform xform)
        {
            BoundingBox bbox = Boundingbox;
            bbox.Transform(xform);
            return bbox;
        }

        public override IGH_GeometricGoo Morph(SpaceMorph xmorph)
        {
            return null;
        }

        public override string ToString()
        {
            // A null or invalid feature reads as Invalid.
            if (feature == null || !feature.IsValid)
            {
                return "Invalid";
            }

            return Feature_ToString();
        }

        private string Feature_ToString()
        {
            var str = feature.ToString();
            if (IsReferencedGeometry)
            {
                return $"Referenced {str} {blockID}";
            }
            else
            {
                return str;
            }
        }

        public override IGH_GeometricGoo Transform(Transform xform)
        {
            // A feature that is not a Cutter can't be transformed here, so an untransformed
            // duplicate comes back instead.
            var newFeature = feature.Copy() as Cutter;
            if (newFeature == null)
            {
                return DuplicateGeometry();
            }
            newFeature.Transform(xform);
            return new FeatureGoo(newFeature);
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            writer.SetGuid("BlockID", blockID);

            // Flattened row by row: entry [row, column] goes to index row*4+column, so [1,3] lands
            // at 7.
            double[] xFormArray = new double[16];

            for (int x = 0; x < 4; x++)
            {
                for (int y = 0; y < 4; y++)
                {
                    xFormArray[x * 4 + y] = xForm[x, y];
                }
            }
            writer.SetDoubleArray("XForm", xFormArray);
            writer.SetByteArray("Feature", General.ConvertToBytes(feature));

            return true;
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            blockID = reader.GetGuid("BlockID");
            double[] xFormArray = reader.GetDoubleArray("XForm");
            xForm = new Transform();
            for(int i = 0; i < 16; i++)
            {
                // Reverses the flattening in Write; index 7 gives row 1, column 3.
                int x = i / 4;
                int y = i % 4;
                xForm[x, y] = xFormArray[i];
            }
            // A definition saved before the feature was written holds none; the value then stays
            // whatever feature this instance already held.
            if (reader.ItemExists("Feature"))
                feature = General.CreateFromBytes<ApeFeature>(reader.GetByteArray("Feature"));
            // Keeps the base field in step with feature, since IsGeometryLoaded checks m_value.
            m_value = feature;
            return true;
        }

        /// <summary>
        /// Unites the clipping boxes of the cached preview items, building them first if none are
        /// cached; a feature with nothing to preview gives BoundingBox.Empty and repeats the build
        /// on each call.
        /// </summary>
        private BoundingBox GetBoundingBox()
        {
            if (PreviewDatas_feat.Count == 0)
            {
                SetPreviewData();
            }

            BoundingBox bbox = BoundingBox.Empty;
            if (PreviewDatas_feat.Count > 0)
            {
                foreach (IGH_PreviewData pData in PreviewDatas_feat)
                {
                    bbox.Union(pData.ClippingBox);
                }
            }
            return bbox;


        }

        #endregion

        #endregion


    }
}
