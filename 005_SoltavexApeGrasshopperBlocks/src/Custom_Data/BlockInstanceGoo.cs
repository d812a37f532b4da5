/*
 * Represents a Rhino block instance as Grasshopper geometric goo, made of a definition id, a
 * transform and, when picked from Rhino, the id of the document instance. The constructors,
 * Transform, LoadGeometry and Read keep the definition id and transform mirrored in m_value.
 * Viewport preview and the bounding box come from a lazily built cache of the definition's objects
 * moved by the transform. Baking adds a new instance of the same definition. Only the two ids and
 * the sixteen matrix values are serialized.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Soltavex.Ape.Grasshopper.Blocks.Custom_Data
{
	[Serializable]
	public partial class BlockInstanceGoo: GH_GeometricGoo<InstanceReferenceGeometry> , IGH_BakeAwareData , IGH_PreviewData
	{
		/// <summary>
		/// Id of the referenced document object. Guid.Empty marks goo that is not referenced, which
		/// Transform and ToString branch on.
		/// </summary>
		private Guid blockID = Guid.Empty;

		public override Guid ReferenceID { get => blockID; set => blockID = value; }
		public override bool IsGeometryLoaded => m_value != null;
		public override BoundingBox Boundingbox => GetBoundingBox();
		public override string TypeName => "Block Instance";
		public override string TypeDescription => "Block Instance";
		public BoundingBox ClippingBox => Boundingbox;

		private Guid defID;
		/// <summary>
		/// Set only when the goo is built from or loaded from a document instance. Otherwise the
		/// definition is looked up by defID.
		/// </summary>
		private InstanceObject InstanceObject;
		private Transform xForm;


		/// <summary>
		/// Cache of preview items. An empty list counts as not built, so it is rebuilt on the next
		/// draw or bounding-box request.
		/// </summary>
		private List<IGH_PreviewData> previewDatas { get; set; } = new List<IGH_PreviewData>();


		public BlockInstanceGoo () { }
		public BlockInstanceGoo ( InstanceObject instanceObject )
		{
			blockID = instanceObject.Id;
			InstanceObject = instanceObject;
			m_value = new InstanceReferenceGeometry(instanceObject.InstanceDefinition.Id , instanceObject.InstanceXform);
			defID = instanceObject.InstanceDefinition.Id;
			xForm = instanceObject.InstanceXform;
		}

		public BlockInstanceGoo ( InstanceReferenceGeometry instanceReferenceGeometry )
		{
			m_value = instanceReferenceGeometry;
			defID = instanceReferenceGeometry.ParentIdefId;
			xForm = instanceReferenceGeometry.Xform;
		}


		/// <summary>
		/// A fresh InstanceReferenceGeometry keeps later transforms of the copy from touching the
		/// original's value. Preview items are copied one by one, but the document instance is not
		/// carried over.
		/// </summary>
		public BlockInstanceGoo ( BlockInstanceGoo blockInstanceGoo )
		{
			blockID = blockInstanceGoo.blockID;
			m_value = new InstanceReferenceGeometry(blockInstanceGoo.defID , blockInstanceGoo.xForm);
			defID = blockInstanceGoo.defID;
			xForm = blockInstanceGoo.xForm;
			this.previewDatas = new List<IGH_PreviewData>();
			foreach( IGH_PreviewData pD in blockInstanceGoo.previewDatas )
			{
				this.previewDatas.Add((pD as IGH_GeometricGoo).Duplicate() as IGH_PreviewData);
			}
		}


		/// <summary>
		/// Uses the definition of the stored instance when there is one, otherwise looks up defID
		/// in the target document. Returns false with an empty id when neither is found.
		/// </summary>
		public bool BakeGeometry ( RhinoDoc doc , ObjectAttributes att , out Guid obj_guid )
		{
			obj_guid = Guid.Empty;
			InstanceDefinition instanceDefinition;
			if( InstanceObject != null )
			{
				instanceDefinition = InstanceObject.InstanceDefinition;
			}
			else 
			{
				instanceDefinition = doc.InstanceDefinitions.FindId(defID);
			}

			if( instanceDefinition == null ) return false;


			obj_guid = doc.Objects.AddInstanceObject(instanceDefinition.Index , xForm , att);
			return true;
		}

		public override IGH_GeometricGoo DuplicateGeometry ()
		{
			return new BlockInstanceGoo(this);
		}

		/// <summary>
		/// Unlike DuplicateGeometry, this copy shares the same InstanceObject and leaves the
		/// preview cache unset.
		/// </summary>
		public override IGH_Goo Duplicate ()
		{
			return new BlockInstanceGoo
			{
				ReferenceID = this.blockID ,
				defID = this.defID ,
				InstanceObject = this.InstanceObject ,
				xForm = this.xForm ,
				m_value = new InstanceReferenceGeometry(this.defID , this.xForm) ,
			};
		}


		public override BoundingBox GetBoundingBox ( Transform xform )
		{
			// A transformed axis-aligned box encloses its moved corners, so after a rotation the
			// result can be larger than the box of the rotated geometry.
			var geometry = Boundingbox;
			geometry.Transform(xform);

			return geometry;	
		}

		public override string ToString ()
		{
			if( IsReferencedGeometry )
			{
				return "Referenced Block: " + blockID;
			}

			if( InstanceObject != null )
			{
				return "Block: " + InstanceObject.InstanceDefinition.Name;
			}

			return "Invalid";
		}

		public override IGH_GeometricGoo Transform ( Transform xform )
		{
			// Referenced goo is never moved; a copy without the reference is transformed and returned.
			if (IsReferencedGeometry )
			{
				var copy = new BlockInstanceGoo(this) { ReferenceID = Guid.Empty };
				return copy.Transform(xform);
			}

			// Changes m_value in place, then refreshes xForm from it and rebuilds the preview
			// cache, so drawing and the bounding box follow the new position.
			m_value.Transform(xform);
			xForm = m_value.Xform;
			SetPreviewData();

			return this;
		}

		public override bool LoadGeometry ()
		{
			return LoadGeometry(RhinoDoc.ActiveDoc);
		}

		public override bool LoadGeometry ( RhinoDoc doc )
		{
			// Only a document object that is a block instance loads. A missing object or any other
			// type returns false and leaves the goo unchanged.
			var rhinoObject = doc.Objects.Find(ReferenceID);
			if( rhinoObject != null )
			{
				if( rhinoObject is InstanceObject instanceObject )
				{
					InstanceObject = instanceObject;
					xForm = instanceObject.InstanceXform;
					m_value = new InstanceReferenceGeometry(instanceObject.InstanceDefinition.Id , instanceObject.InstanceXform);
					return true;
				}
			}

			return false;
			
		}

		private void SetPreviewData()
		{
			// Cleared first so that a missing definition leaves an empty cache rather than stale
			// items.
			previewDatas = new List<IGH_PreviewData>();

			InstanceDefinition instanceDefinition;
			if ( InstanceObject != null )
			{
				instanceDefinition = InstanceObject.InstanceDefinition;
			}
			else
			{
				instanceDefinition = RhinoDoc.ActiveDoc.InstanceDefinitions.Find(defID , true);
			}
			if( instanceDefinition == null ) return;

			List<GeometryBase> geometries = null;
			var definitionObjects = instanceDefinition.GetObjects();
			geometries = definitionObjects.Select(x => x.Geometry.Duplicate ()).ToList();
			geometries.ForEach(x => x.Transform(xForm));
			// Each duplicated geometry is converted to Grasshopper goo, and only items that can
			// draw themselves are kept.
			var n = geometries.Select(x => GH_Convert.ToGeometricGoo(x)).ToList();

			previewDatas = n.Where(x => x is IGH_PreviewData).
				Cast<IGH_PreviewData>().ToList();
		}

		public void DrawViewportWires ( GH_PreviewWireArgs args )
		{
			if (previewDatas.Count == 0)
			{
				SetPreviewData();
			}

			foreach( var previewData in previewDatas )
			{
				previewData?.DrawViewportWires(args);
			}
		}

		public void DrawViewportMeshes ( GH_PreviewMeshArgs args )
		{
			if( previewDatas.Count == 0 )
			{
				SetPreviewData();
			}

			foreach( var previewData in previewDatas )
			{
				previewData?.DrawViewportMeshes(args);
			}
		}


		public override bool Write ( GH_IO.Serialization.GH_IWriter writer )
		{
			writer.SetGuid("BlockID" , blockID);
			writer.SetGuid("DefID" , defID);

			var xformArray = new double[16];
			for( int i = 0; i < 4; i++ )
			{
				for( int j = 0; j < 4; j++ )
				{
					// Row-major layout: entry [i, j] goes to index i * 4 + j, so the x translation
					// at [0, 3] lands at index 3.
					xformArray[i * 4 + j] = xForm[i , j];
				}
			}
			writer.SetDoubleArray("XForm" , xformArray);

			return true;
		}

		public override bool Read ( GH_IO.Serialization.GH_IReader reader )
		{
			blockID = reader.GetGuid("BlockID");
			defID = reader.GetGuid ("DefID");
			var xformArray = reader.GetDoubleArray("XForm");

			Transform xf = new Transform();
			for( int index = 0; index < 16; index++ )
			{
				// Reverses the write layout: index 7 gives i = 1, j = 3, the y translation. The
				// array is expected to hold sixteen values.
				int i = index / 4;
				int j = index % 4;
				xf[i , j] = xformArray[index];
			}

			// InstanceObject and the preview cache are not restored here, so later drawing finds
			// the definition in the active document by defID.
			m_value = new InstanceReferenceGeometry(defID, xf);
			xForm = xf;
			
			return true;
        }

		private BoundingBox GetBoundingBox ()
		{
			if (previewDatas.Count == 0)
			{
				SetPreviewData();
			}

			BoundingBox boundingBox = BoundingBox.Empty;

			// With preview items, the box is their union. Without any, referenced goo falls back
			// to the document object's own box and caches that object; otherwise the box stays
			// empty.
			if (previewDatas.Count > 0)
			{
				foreach(var preview in previewDatas )
				{
					boundingBox.Union(preview.ClippingBox);
				}
			}
			else if( IsReferencedGeometry )
			{
				InstanceObject = RhinoDoc.ActiveDoc.Objects.Find(ReferenceID) as InstanceObject;
				if( InstanceObject != null )
				{
					boundingBox = InstanceObject.Geometry.GetBoundingBox(false);
				}
			}
			
			return boundingBox;
		}
	}
}
