/*
 * Grasshopper parameter that carries annotation goo and previews it in Rhino viewports. Both
 * drawing passes walk every branch and skip null and invalid items. Each annotation is drawn in
 * the shading colour, which differs when the parameter is selected.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Drawing;
using System.Linq;

namespace Soltavex.Ape.Grasshopper.Blocks.Custom_Data
{
	public class DimensionObjectParam: GH_Param<DimensionObjectGoo> , IGH_PreviewObject
	{
		/// <summary>
		/// Defaults to false, so preview starts on.
		/// </summary>
		private bool m_hidden;

		public DimensionObjectParam ( string category , string subcategory ) : base(new GH_InstanceDescription("Dimension Object","DimO" , "A dimension object" , category , subcategory))
		{
		}

		public override GH_Exposure Exposure => GH_Exposure.secondary;

		public override Guid ComponentGuid => new Guid("B3FB69EC-8123-42DB-9912-D61A8A0F0631");


		public bool Hidden { get => m_hidden; set => m_hidden = value; }
		public bool IsPreviewCapable => true;
		public BoundingBox ClippingBox => this.Preview_ComputeClippingBox();

		private Color GetPreviewColor ( IGH_PreviewArgs args )
		{
			// Uses the diffuse colour of the selected shading material while the parameter is
			// selected, and of the normal one otherwise.
			var color = Attributes.Selected ? args.ShadeMaterial_Selected.Diffuse : args.ShadeMaterial.Diffuse;
			return color;
		}

		public void DrawViewportMeshes ( IGH_PreviewArgs args )
		{
			var color = GetPreviewColor(args);

			foreach( var value in this.m_data.FlattenData().Where(d => d != null) )
			{
				if( value.IsValid )
					args.Display.DrawAnnotation(value.Value , color);
			}
		}

		public void DrawViewportWires ( IGH_PreviewArgs args )
		{
			var color = GetPreviewColor(args);

			foreach( var value in this.m_data.FlattenData().Where(d => d != null) )
			{
				if( value.IsValid )
					args.Display.DrawAnnotation(value.Value, color);
			}
		}
	}
}
