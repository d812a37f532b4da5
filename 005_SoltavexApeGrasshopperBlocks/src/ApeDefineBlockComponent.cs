/*
 * Turns input geometry, attributes, a name and a base plane into a block object on each solve, and
 * writes a block definition only when the component is baked. SolveInstance keeps its inputs in
 * fields (name, moved geometry copies, attributes, plane, overwrite flag, folder path and any
 * existing definition with that name), and BakeGeometry reads those fields. A bake therefore acts
 * on the most recent solve. A context menu picks one of three states: Embedded adds or changes a
 * definition in the active document. Linked and EmbeddedAndLinked add a sixth input and write the
 * definition into the 3dm file at that path, and Linked then removes it from the document.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

using Soltavex.Ape.Grasshopper.Blocks.Custom_Data;
using Soltavex.Ape.RhinoUtils.Extensions;

using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.FileIO;

namespace Soltavex.Ape.Grasshopper.Blocks
{
  public class ApeDefineBlockComponent : GH_Component
  {
    /// <summary>
    /// The document definition that matches the current name at solve time, or null if there is
    /// none; the linked bake branch assigns it after adding a new definition.
    /// </summary>
    private InstanceDefinition instanceDefinition;
    private bool overwrite;
    private string name;
    private string fPath;
    private Plane blockPlane;
    private List<GeometryBase> geometryBaseList;
    private List<ObjectAttributes> objectAttributesList;

    public override GH_Exposure Exposure => GH_Exposure.secondary;

    /// <summary>
    /// One instance is made for the component's whole life, so the menu handlers can find it with
    /// Contains and add or remove that same parameter.
    /// </summary>
    private readonly Param_String folderPath = new Param_String
    {
      Name = "Folder Path",
      NickName = "Path",
      Description = "Set Folder Path to export Blocks to",
    };
    /// <summary>
    /// Initializes a new instance of the <see cref="ApeDefineBlockComponent"/> class.
    /// </summary>
    public ApeDefineBlockComponent() : base("Define Block", "Def Block", "Define Block Geometry Object on Bake", "Adaptive Parts", "Blocks")
    {
      // A new component starts embedded, so it has no folder-path input.
      state = toggleState.Embedded;
      this.Message = "Embedded";
    }

    public enum toggleState
    {
      Embedded,
      EmbeddedAndLinked,
      Linked,
    }
    public toggleState m_state;

    public toggleState state
    {
      get
      {
        return m_state;
      }

      set
      {
        m_state = value;
      }
    }


    /// <summary>
    /// The three items act as a radio choice: only the item that matches the current state is
    /// checked.
    /// </summary>
    protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
    {
      Menu_AppendItem(menu, "Embedded", new EventHandler(makeEmbedded), true, this.state == toggleState.Embedded).ToolTipText = "When checked, the component will create embedded blocks";
      Menu_AppendItem(menu, "EmbeddedAndLinked", new EventHandler(makeEmbeddedAndLinked), true, this.state == toggleState.EmbeddedAndLinked).ToolTipText = "When checked, the component will create embedded and linked blocks";
      Menu_AppendItem(menu, "Linked", new EventHandler(makeLinked), true, this.state == toggleState.Linked).ToolTipText = "When checked, the component will create linked blocks";
    }
    /// <summary>
    /// Embedded mode needs no file, so the folder-path input is removed.
    /// </summary>
    private void makeEmbedded(object sender, System.EventArgs e)
    {
      RecordUndoEvent("Embedded");
      this.state = toggleState.Embedded;
      UpdateMenu();
      Params.UnregisterInputParameter(folderPath);
      ExpireSolution(true);

    }
    /// <summary>
    /// The input is added at index 5, after the five fixed inputs, and only if it is missing, so
    /// switching between the two linked modes never adds it twice.
    /// </summary>
    private void makeEmbeddedAndLinked(object sender, System.EventArgs e)
    {
      RecordUndoEvent("Linked");
      this.state = toggleState.EmbeddedAndLinked;
      UpdateMenu();
      if (!Params.Input.Contains(folderPath))
        Params.RegisterInputParam(folderPath, 5);
      Params.OnParametersChanged();
      ExpireSolution(true);
    }
    private void makeLinked(object sender, System.EventArgs e)
    {
      RecordUndoEvent("Linked");
      this.state = toggleState.Linked;
      UpdateMenu();
      if (!Params.Input.Contains(folderPath))
        Params.RegisterInputParam(folderPath, 5);
      Params.OnParametersChanged();
      ExpireSolution(true);
    }

    private void UpdateMenu()
    {
      if (this.state == toggleState.Embedded)
      {
        this.Message = "Embedded";
      }
      else if (this.state == toggleState.EmbeddedAndLinked)
      {
        this.Message = "Embedded and Linked";
      }
      else if (this.state == toggleState.Linked)
      {
        this.Message = "Linked";
      }

    }


    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      // Index order matters: SolveInstance reads index 5 for the folder path, which sits after
      // these five inputs.
      pManager.AddGeometryParameter("Geometry", "G", "Block Geometry", GH_ParamAccess.list);
      pManager.AddGenericParameter("Attributes", "A", "Block Attributes", GH_ParamAccess.list);
      pManager[1].Optional = true;
      pManager.AddTextParameter("Name", "N", "Block Name", GH_ParamAccess.item);
      pManager.AddPlaneParameter("Block Origin", "O", "Base Plane", GH_ParamAccess.item, Plane.WorldXY);
      pManager[3].Optional = true;
      pManager.AddBooleanParameter("Overwrite", "O", "Set this to true in order to overwrite the block definition", GH_ParamAccess.item, true);

    }

    /// <summary>
    /// Registers all the output parameters for this component.
    /// </summary>
    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddParameter(new BlockGeometryObjectParam(this.Category, this.SubCategory), "Block", "B", "Block Object", GH_ParamAccess.item);
    }

    /// <summary>
    /// This is the method that actually does the work.
    /// </summary>
    /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
    /// to store data in output parameters.</param>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // Inputs
      #region Inputs
      name = "";
      // Each field is reset at the start of a solve so values from an earlier run do not carry
      // over into this one.
      List<IGH_GeometricGoo> geometryGoos = new List<IGH_GeometricGoo>();
      geometryBaseList = new List<GeometryBase>();

      objectAttributesList = new List<ObjectAttributes>();

      blockPlane = Plane.WorldXY;

      overwrite = true;

      RhinoDoc rhinoDoc = RhinoDoc.ActiveDoc;

      // Name and Geometry are required; without them the solve ends early, with no output and with
      // fields only partly filled.
      if (!DA.GetData("Name", ref name)) return;
      if (!DA.GetDataList("Geometry", geometryGoos)) return;

      #region Handling Geometry Input

      foreach (IGH_GeometricGoo ighGeometricGoo in geometryGoos)
      {
        GeometryBase geometryBase = GH_Convert.ToGeometryBase(ighGeometricGoo);
        // A copy, as the base plane moves it below and the input's geometry stays upstream's.
        geometryBaseList.Add(geometryBase.Duplicate());
      }
      #endregion

      #region Handling attribute input

      // With no attributes, each geometry gets the document's default attributes, so the counts
      // match.
      if (!DA.GetDataList("Attributes", objectAttributesList))
      {
        foreach (GeometryBase geo in geometryBaseList)
        {
          objectAttributesList.Add(rhinoDoc.CreateDefaultAttributes());
        }
      }
      #endregion

      if (!DA.GetData("Block Origin", ref blockPlane)) return;

      if (!DA.GetData("Overwrite", ref overwrite)) return;

      instanceDefinition = rhinoDoc.InstanceDefinitions.Find(name);

      // Attributes are repeated in a cycle to match the geometry count: 3 geometries with 2
      // attributes use attributes 0, 1, 0, and 2 geometries with 3 attributes use only the first
      // 2.
      if (objectAttributesList.Count != geometryBaseList.Count)
      {
        List<ObjectAttributes> attList = new List<ObjectAttributes>();
        for (int i = 0; i < geometryBaseList.Count; i++)
        {
          attList.Add(objectAttributesList[i % this.objectAttributesList.Count]);
        }
        objectAttributesList = attList;
      }

      foreach (GeometryBase geometryBase in geometryBaseList)
      {
        // Writes each copy in block-plane coordinates, so the plane origin becomes the world
        // origin, which matches the Point3d.Origin base point used at bake. With a world-aligned
        // plane at (10,0,0), a point at (12,0,0) becomes (2,0,0).
        geometryBase.Transform(Transform.ChangeBasis(Plane.WorldXY, blockPlane));
      }


      BlockGeometryObjectGoo block = new BlockGeometryObjectGoo(new BlockGeometryObject
      {
        BlockAttributes = objectAttributesList,
        BlockGeometry = geometryBaseList,
        BlockName = name,
        BlockPlane = blockPlane,
      });

      DA.SetData("Block", block);

      if (state == toggleState.Linked || state == toggleState.EmbeddedAndLinked)
      {
        // The path is read only in the linked modes; otherwise fPath keeps whatever value it had
        // before.
        DA.GetData(5, ref fPath);
      }
      #endregion

    }

    /// <summary>
    /// Works on the active document and on the fields from the last solve.
    /// </summary>
    public override void BakeGeometry(RhinoDoc doc, ObjectAttributes att, List<System.Guid> obj_ids)
    {

      RhinoDoc rhinoDoc = RhinoDoc.ActiveDoc;

      if (state == toggleState.Embedded)
      {
        // A new name adds a definition; an existing one is changed in place only when overwrite is
        // true, so its index stays the same, and otherwise a warning is given.
        if (instanceDefinition == null)
        {
          rhinoDoc.InstanceDefinitions.Add(name, "", Point3d.Origin, geometryBaseList, objectAttributesList);
        }
        else
        {
          if (overwrite)
          {
            rhinoDoc.InstanceDefinitions.ModifyGeometry(this.instanceDefinition.Index, geometryBaseList, objectAttributesList);
          }
          else
          {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "You are trying to define a block with a name that already exists. \nIf you intended to overwrite the existing block, make sure the overwrite toggle is set to true.");
          }
        }

      }
      if (this.state == toggleState.Linked || this.state == toggleState.EmbeddedAndLinked)
      {
        // The path must point to an existing file, because the file is read and then written back.
        if (!File.Exists(fPath))
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Folder " + fPath + " does not exist");
        }
        else
        {
          // The definition is first created or updated in the document, because it is copied into
          // the file from the document; it is then looked up again to get the object.
          if (instanceDefinition == null)
          {
            rhinoDoc.InstanceDefinitions.AddInstanceDefinition(geometryBaseList, objectAttributesList, name, Point3d.Origin);
            instanceDefinition = rhinoDoc.InstanceDefinitions.Find(name);
          }
          else if (overwrite)
          {
            rhinoDoc.InstanceDefinitions.ModifyGeometry(this.instanceDefinition.Index, geometryBaseList, objectAttributesList);
          }
          File3dm file = File3dm.Read(fPath);
          if (file == null) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "File " + fPath + " could not be read"); return; }
          // When the file has no definition of this name, it is added and the file saved; Linked
          // then removes the definition from the document so only the file holds it.
          if (file.AllInstanceDefinitions.FindName(name) == null)
          {
            file.AddRhinoInstanceDefinition(instanceDefinition);
            file.Write(fPath, 0);
            if (state == toggleState.Linked)
            {
              rhinoDoc.InstanceDefinitions.Delete(instanceDefinition);
            }


          }
          else if (overwrite)
          {
            // The file's old definition of this name is removed before the new one is added, so
            // the file keeps one definition with that name.
            if (file.AllInstanceDefinitions.FindName(name) != null)
            {
              InstanceDefinitionGeometry id = file.AllInstanceDefinitions.FindName(name);
              file.AllInstanceDefinitions.Delete(id);

            }
            file.AddRhinoInstanceDefinition(instanceDefinition);


            file.Write(fPath, 0);
            if (state == toggleState.Linked)
            {
              rhinoDoc.InstanceDefinitions.Delete(instanceDefinition);
            }
          }
          else
          {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "You are trying to define a block with a name that already exists. \nIf you intended to overwrite the existing block, make sure the overwrite toggle is set to true.");
          }


        }

      }


    }

    /// <summary>
    /// A bake without attributes passes a new ObjectAttributes to the main overload.
    /// </summary>
    public override void BakeGeometry(RhinoDoc doc, List<System.Guid> obj_ids)
    {
      BakeGeometry(doc, new ObjectAttributes(), obj_ids);
    }


    /// <summary>
    /// Provides an Icon for every component that will be visible in the User Interface.
    /// Icons need to be 24x24 pixels.
    /// You can add image files to your project resources and access them like this:
    /// return Resources.IconForThisComponent;
    /// </summary>
    protected override Bitmap Icon => Resources.defineBlock;

    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid => new Guid("9281541A-CC61-406D-A1ED-23922D06848C");
  }
}
