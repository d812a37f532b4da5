using System;
using System.Collections.Generic;
using System.Drawing;

using Grasshopper;
using Grasshopper.Kernel;

using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Soltavex.Ape.Grasshopper.Blocks
{
  /// <summary>
  /// Lists the names of all live block definitions in the active document and re-solves whenever
  /// the definition table changes.
  /// </summary>
  public class ApeBlockListComponent : GH_Component
  {
    private bool m_tableEventAttached;

    public override GH_Exposure Exposure => GH_Exposure.secondary;

    /// <summary>
    /// Initializes a new instance of the <see cref="ApeBlockListComponent"/> class.
    /// </summary>
    public ApeBlockListComponent() : base("Block List", "List", "List all block names of the Rhino document ", "Adaptive Parts", "Blocks") { }

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_InputParamManager pManager) { }

    /// <summary>
    /// Registers all the output parameters for this component.
    /// </summary>
    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddTextParameter("Name", "N", "Name of Blocks", GH_ParamAccess.item);
    }

    /// <summary>
    /// This is the method that actually does the work.
    /// </summary>
    /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
    /// to store data in output parameters.</param>
    protected override void SolveInstance(IGH_DataAccess DA)
    {

      List<string> blockNames = new List<string>();

      foreach (InstanceDefinition inst in RhinoDoc.ActiveDoc.InstanceDefinitions)
      {
        if (inst.IsDeleted) continue;

        // Only the text after the last colon is kept and trimmed, so "A:B : Door" gives "Door"; a
        // name without a colon is kept whole.
        string[] instName = inst.Name.Split(':');
        blockNames.Add(instName[instName.Length - 1].Trim());
      }

      DA.SetDataList(0, blockNames);

      // The handler is attached once per component instance so repeated solves do not stack extra
      // expirations; it is never detached.
      if (!m_tableEventAttached)
      {
        // Any add, delete or modify of a block definition expires this component and triggers a
        // fresh solve.
        RhinoDoc.InstanceDefinitionTableEvent += (Sender, args) => ExpireSolution(true);
        m_tableEventAttached = true;
      }
    }

    /// <summary>
    /// Provides an Icon for every component that will be visible in the User Interface.
    /// Icons need to be 24x24 pixels.
    /// You can add image files to your project resources and access them like this:
    /// return Resources.IconForThisComponent;
    /// </summary>
    protected override Bitmap Icon => Resources.list_08;

    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid => new Guid("396162AB-229C-4B37-9E43-FE4BAAC45754");
  }
}
