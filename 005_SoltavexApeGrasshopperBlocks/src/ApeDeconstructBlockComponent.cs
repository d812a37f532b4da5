using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using Soltavex.Ape.Grasshopper.Blocks.Custom_Data;

using Rhino.DocObjects;
using Rhino.Geometry;

using System.Drawing;

namespace Soltavex.Ape.Grasshopper.Blocks
{
  /// <summary>
  /// Splits a block object back into its geometry, per-object attributes, name and base plane.
  /// </summary>
  public class ApeDeconstructBlockComponent : GH_Component
  {
    public override GH_Exposure Exposure => GH_Exposure.secondary;

    /// <summary>
    /// Initializes a new instance of the ApeDeconstructBlock class.
    /// </summary>
    public ApeDeconstructBlockComponent() : base("Deconstruct Block", "Dec Block", "Deconstruct Block Geometry Object", "Adaptive Parts", "Blocks") { }

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddParameter(new BlockGeometryObjectParam(Category, SubCategory), "Block", "B", "Block Object", GH_ParamAccess.item);

    }

    /// <summary>
    /// Registers all the output parameters for this component.
    /// </summary>
    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddGeometryParameter("Geometry", "G", "Block Geometry", GH_ParamAccess.list);
      pManager.AddGenericParameter("Attributes", "A", "Block Attributes", GH_ParamAccess.list);
      pManager.AddTextParameter("Name", "N", "Block Name", GH_ParamAccess.item);
      pManager.AddPlaneParameter("Block Origin", "O", "Base Plane", GH_ParamAccess.item);
    }

    /// <summary>
    /// This is the method that actually does the work.
    /// </summary>
    /// <param name="DA">The DA object is used to retrieve data from input parameters and 
    /// to store data in output parameters.</param>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      BlockGeometryObjectGoo blockGoo = new BlockGeometryObjectGoo();
      // Without a block input the solve stops and all outputs stay empty.
      if (!DA.GetData(0, ref blockGoo)) return;

      List<IGH_GeometricGoo> geo = new List<IGH_GeometricGoo>();

      List<ObjectAttributes> attributes = new List<ObjectAttributes>();

      #region Output 2

      // The attribute list is passed through as stored in the block object, one entry per geometry
      // when built by Define Block.
      attributes = blockGoo.blockGeometryObject.BlockAttributes;
      #endregion

      #region Output 1

      for (int i = 0; i < blockGoo.blockGeometryObject.BlockGeometry.Count(); i++)
      {
        // Each stored geometry is wrapped for Grasshopper output, keeping the stored order so
        // geometry and attributes stay paired by index.
        IGH_GeometricGoo ghGeometri = GH_Convert.ToGeometricGoo(blockGoo.blockGeometryObject.BlockGeometry[i]);
        geo.Add(ghGeometri);
      }
      #endregion

      #region Output 3

      GH_String name = new GH_String(blockGoo.blockGeometryObject.BlockName);
      #endregion

      #region Output 4

      // The plane is the origin chosen at definition time; the stored geometry is already
      // expressed relative to it.
      GH_Plane basePlane = new GH_Plane(blockGoo.blockGeometryObject.BlockPlane);
      #endregion

      DA.SetDataList(0, geo);
      DA.SetDataList(1, attributes);
      DA.SetData(2, name);
      DA.SetData(3, basePlane);

    }

    /// <summary>
    /// Provides an Icon for every component that will be visible in the User Interface.
    /// Icons need to be 24x24 pixels.
    /// You can add image files to your project resources and access them like this:
    /// return Resources.IconForThisComponent;
    /// </summary>
    protected override Bitmap Icon => Resources.deconstructBlock;

    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid => new Guid("7439D19D-AC8E-4893-81B9-F172A3750385");
  }
}
