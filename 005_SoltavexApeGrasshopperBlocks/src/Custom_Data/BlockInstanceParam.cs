/*
 * Grasshopper parameter that holds BlockInstanceGoo items and can pick, preview and bake block
 * instances. Each pick is stored as a reference to the document instance rather than exploded into
 * geometry. Preview uses the base parameter's drawing helpers, and baking hands each item to its
 * own BakeGeometry.
 */
using Grasshopper.Kernel;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Soltavex.Ape.Grasshopper.Blocks.Custom_Data
{
	public partial class BlockInstanceParam: GH_PersistentGeometryParam<BlockInstanceGoo> , IGH_PreviewObject , IGH_BakeAwareObject
	{
		/// <summary>
		/// Supplies the blank items the base class fills in, for example when reading saved data.
		/// </summary>
		protected override BlockInstanceGoo InstantiateT () => new BlockInstanceGoo();

		public override Guid ComponentGuid => new Guid("59134494-A856-4A97-AC3B-2B448778840E");


		/// <summary>
		/// Starts true, so this parameter's preview is off until the user turns it on.
		/// </summary>
		private bool hidden = true;

		public BlockInstanceParam ( GH_InstanceDescription nTag ) : base(nTag)
		{
		}

		#region Preview

		public bool Hidden { get => hidden; set => hidden = value; }
		public bool IsPreviewCapable => true;
		public BoundingBox ClippingBox => Preview_ComputeClippingBox();


		#endregion

		/// <summary>
		/// Enter ends the loop and returns the collected instances, cancel discards all of them,
		/// and any other result prompts again.
		/// </summary>
		protected override GH_GetterResult Prompt_Plural ( ref List<BlockInstanceGoo> values )
		{
			values = new List<BlockInstanceGoo>();

			while( true )
			{
				BlockInstanceGoo value = null;
				var res = Prompt_Singular(ref value);
				switch( res )
				{
					case GH_GetterResult.success:
						values.Add(value);
						RhinoApp.WriteLine(values.Count().ToString());
						break;
					case GH_GetterResult.accept:
						return GH_GetterResult.success;
					case GH_GetterResult.cancel:
						values = null;
						RhinoApp.WriteLine("Selection cancelled");
						return GH_GetterResult.cancel;
					default:
						continue;
				}

			}
		}

		protected override GH_GetterResult Prompt_Singular ( ref BlockInstanceGoo value )
		{
			var go = new GetObject();
			go.SetCommandPrompt("Please select Block");
			go.AcceptNothing(true);
			InstanceObject instanceObject;
			Rhino.Input.GetResult gr = go.Get();

			switch( gr )
			{
				case Rhino.Input.GetResult.Nothing:
					return GH_GetterResult.accept;
				case Rhino.Input.GetResult.Cancel:
					return GH_GetterResult.cancel;

				default:

					if( gr == Rhino.Input.GetResult.Object )
					{
						instanceObject = go.Object(0).Object() as InstanceObject;
						if( instanceObject != null )
						{
							// The goo keeps the instance's id, so it counts as referenced
							// geometry.
							value = new BlockInstanceGoo(instanceObject);
							return GH_GetterResult.success;
						}

						RhinoApp.WriteLine("Selected object is not a block");
						return GH_GetterResult.cancel;

					}
					return GH_GetterResult.cancel;
			}

		}


		public void DrawViewportWires ( IGH_PreviewArgs args )
		{
			Preview_DrawWires(args);
		}

		public void DrawViewportMeshes ( IGH_PreviewArgs args )
		{
			Preview_DrawMeshes(args);
		}

		public void BakeGeometry ( RhinoDoc doc , List<Guid> obj_ids )
		{
			BakeGeometry(doc , doc.CreateDefaultAttributes() , obj_ids);
		}

		/// <summary>
		/// Only successful bakes add an id, so obj_ids can end up shorter than the data when a
		/// definition cannot be found.
		/// </summary>
		public void BakeGeometry ( RhinoDoc doc , ObjectAttributes att , List<Guid> obj_ids )
		{
			foreach( BlockInstanceGoo value in this.m_data )
			{
				if( value.BakeGeometry(doc , att , out Guid guid) )
				{
					obj_ids.Add(guid);
				}
			}
		}
	}
}
