/*
 * Lets a Grasshopper parameter take blocks picked in Rhino or cast from incoming data, storing
 * each as a BlockGeometryObjectGoo with a name, an insertion plane and geometry placed in world
 * position. Prompt_Plural calls Prompt_Singular repeatedly until the user presses Enter or
 * cancels. Each pick is exploded through GetInternalBlockGeometries, which recurses into nested
 * blocks. PreferredCast tries block objects, raw geometry, geometric goo and Rhino block instances
 * in that order.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting;
using System.Windows.Forms.VisualStyles;

namespace Soltavex.Ape.Grasshopper.Blocks.Custom_Data
{
	public class BlockGeometryObjectParam: GH_PersistentParam<BlockGeometryObjectGoo>
	{
		/// <summary>
		/// Holds the goo built by the most recent successful pick. Prompt_Singular also hands the
		/// same object back through its ref argument.
		/// </summary>
		private BlockGeometryObjectGoo blockGeometryObjectGoo;
		/// <summary>
		/// Grasshopper identifies this parameter type by this fixed GUID, so changing it breaks
		/// files that already contain the parameter.
		/// </summary>
		public override Guid ComponentGuid => new Guid("53711A3A-18C2-4470-951B-F8217ACE7E5C");

		public BlockGeometryObjectParam ( string category , string subcategory ): base("Block" , "B" , "Block Object" , category , subcategory)
		{


		}

		protected override GH_GetterResult Prompt_Singular ( ref BlockGeometryObjectGoo value )
		{

			var go = new GetObject();
			go.SetCommandPrompt("Please select Block");
			// Pressing Enter with nothing selected yields GetResult.Nothing, which Prompt_Plural
			// treats as the end of a multi-pick.
			go.AcceptNothing(true);
			InstanceObject instanceObject;
			GetResult gr = go.Get();

			switch(gr)
			{
				case GetResult.Nothing:
					return GH_GetterResult.accept;
				case GetResult.Cancel:
					return GH_GetterResult.cancel;

				default:

					// A picked object that is not a block cancels, so no empty value reaches the
					// plural loop's list.
					if(gr == GetResult.Object)
					{
						instanceObject = go.Object(0).Object() as InstanceObject;
						if(instanceObject != null)
						{
							GetInternalBlockGeometries(instanceObject , out List<GeometryBase> geometries , out List<ObjectAttributes> attributes);
							// Transforming the world XY plane by the instance transform gives the
							// block's insertion frame. A block moved by (10, 0, 0) gets origin
							// (10, 0, 0) with world axes.
							Plane plane = Plane.WorldXY;
							plane.Transform(instanceObject.InstanceXform);

							BlockGeometryObject blockGeometryObject = new BlockGeometryObject
							{
								BlockGeometry = geometries ,
								BlockAttributes = attributes ,
								BlockName = instanceObject.InstanceDefinition.Name ,
								BlockPlane = plane ,
							};

							blockGeometryObjectGoo = new BlockGeometryObjectGoo(blockGeometryObject);
							value = blockGeometryObjectGoo;



							RhinoApp.WriteLine("Block was selected");
							return GH_GetterResult.success;
						}

						RhinoApp.WriteLine("Selected object is not a block");
						return GH_GetterResult.cancel;
					}
					return GH_GetterResult.cancel;
			}
		}

		/// <summary>
		/// Flattens an instance into two parallel lists, one attribute entry for each geometry.
		/// Every geometry is duplicated, so the definition's own objects are left unmodified. Each
		/// item is moved by this instance's transform, and nested instances are resolved first by
		/// recursion.
		/// </summary>
		public void GetInternalBlockGeometries ( InstanceObject instanceObject , out List<GeometryBase> geometries , out List<ObjectAttributes> attributes )
		{
			geometries = new List<GeometryBase>();
			attributes = new List<ObjectAttributes>();

			var baseObjects = instanceObject.InstanceDefinition.GetObjects();
			foreach( RhinoObject obj in baseObjects )
			{
				if( obj is InstanceObject nestedInstance )
				{

					// Geometry of a nested block comes back already placed by the nested
					// instance's transform; this instance's transform is then applied on top.
					GetInternalBlockGeometries(nestedInstance , out List<GeometryBase> nestedGeometries , out List<ObjectAttributes> nestedAttributes);
					foreach( GeometryBase nestedGeometry in nestedGeometries )
						nestedGeometry.Transform(instanceObject.InstanceXform);
					geometries.AddRange(nestedGeometries);
					attributes.AddRange(nestedAttributes);
				}
				else
				{
					GeometryBase dup = obj.Geometry.Duplicate();
					dup.Transform(instanceObject.InstanceXform);
					geometries.Add(dup);
					// Attributes are added alongside the geometry so both lists keep the same
					// length and order.
					attributes.Add(obj.Attributes.Duplicate());
				}
			}
		}


		/// <summary>
		/// Each successful pick is added to the list. Enter returns success with whatever was
		/// collected, which may be an empty list, and cancel sets the list to null. Any other
		/// getter result asks again.
		/// </summary>
		protected override GH_GetterResult Prompt_Plural ( ref List<BlockGeometryObjectGoo> values )
		{
			values = new List<BlockGeometryObjectGoo>();

			while( true )
			{
				BlockGeometryObjectGoo value = null;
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



		/// <summary>
		/// A GeometryBase is tested before geometric goo, so raw RhinoCommon geometry is wrapped
		/// directly. The result is null when no case applies.
		/// </summary>
		protected override BlockGeometryObjectGoo PreferredCast ( object data )
		{
			if (data is BlockGeometryObject blockObject )
			{
				return new BlockGeometryObjectGoo(blockObject);
			}
			if( data is GeometryBase geometryBase )
			{
				var blockGeometryObject = new BlockGeometryObject
				{
					BlockGeometry = new List<GeometryBase>{ geometryBase } ,
					BlockAttributes = new List<ObjectAttributes>{ new ObjectAttributes () } ,
					BlockName = geometryBase.GetType().ToString () ,
					BlockPlane = Plane.WorldXY,
				};

				return new BlockGeometryObjectGoo ( blockGeometryObject );

			}
			if ( data is IGH_GeometricGoo gooItem )
			{
				return this.CastFromGeometryGoo(gooItem);
			}

			if( data is InstanceObject instanceObject ) // Rhino InstanceObject
			{
				Plane plane = Plane.WorldXY;
				plane.Transform(instanceObject.InstanceXform);

				// Unlike a picked block, this instance is not exploded. Its own instance geometry
				// and attributes form the single entry, named by the object's Name.
				var blockGeometryObject = new BlockGeometryObject
				{
					BlockGeometry = new List<GeometryBase> { instanceObject.Geometry } ,
					BlockAttributes = new List<ObjectAttributes> { instanceObject.Attributes } ,
					BlockName = instanceObject.Name ,
					BlockPlane = plane ,
				};

				return new BlockGeometryObjectGoo(blockGeometryObject);
			}

			return null;
		}

		private BlockGeometryObjectGoo CastFromGeometryGoo(IGH_GeometricGoo gooItem)
		{
			// Only goo derived from generic GH_GeometricGoo, or a GH_Point, is unwrapped. Its
			// Value is read by property name, and a value that is not a GeometryBase falls through
			// to null.
			if (Core.Elements.Hopper.Helpers.Utilities.IsSubclassOfRawGeneric(typeof(GH_GeometricGoo<>), gooItem.GetType()) ||
				gooItem is GH_Point)
			{
				var runtimeObject = Utility.InvokeGetter(gooItem, "Value") as GeometryBase;

				if (runtimeObject != null)
				{
					var blockGeometryObject = new BlockGeometryObject
					{
						BlockGeometry = new List<GeometryBase> { runtimeObject } ,
						BlockAttributes = new List<ObjectAttributes> { new ObjectAttributes () } ,
						BlockName = runtimeObject.GetType().ToString () ,
						BlockPlane = Plane.WorldXY,
					};
					return new BlockGeometryObjectGoo(blockGeometryObject);
				}
			}

			return null;
		}
	}
}
