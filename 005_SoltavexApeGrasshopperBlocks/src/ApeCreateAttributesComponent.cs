/*
 * Builds one Rhino ObjectAttributes from up to eleven optional inputs, changing only the
 * properties whose input has data and leaving the rest at the defaults of a new ObjectAttributes.
 * Layer, material and linetype names are looked up in the active document, and a name that is not
 * found gives a warning and leaves that property alone. A context-menu toggle decides whether the
 * layer input is matched by layer name or by full layer path. The toggle is saved with the
 * Grasshopper file through Write and Read, and UpdateMenu shows it as the component message.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using Grasshopper;
using Grasshopper.Kernel;

using GH_IO.Serialization;

using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Soltavex.Ape.Grasshopper.Blocks
{
  public class ApeCreateAttributesComponent : GH_Component
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ApeCreateAttributesComponent"/> class.
    /// </summary>
    public ApeCreateAttributesComponent() : base("Create Attributes", "Create Attr", "Create Attributes", "Adaptive Parts", "Blocks")
    {
      // Starts in name-only mode, so a plain layer name such as "Walls" is matched wherever that
      // layer sits in the tree.
      enableFullPath = false;
    }

    /// <summary>
    /// Backing store for the toggle; Read fills it by ref, so a file without the key keeps the
    /// current value.
    /// </summary>
    private bool m_enableFullPath;

    public bool enableFullPath
    {
      get => m_enableFullPath;

      set
      {
        m_enableFullPath = value;
      }
    }

    /// <summary>
    /// Stores the toggle under the key "enableFullPath", which Read must use too, before the base
    /// class writes the rest of the component.
    /// </summary>
    public override bool Write(GH_IWriter writer)
    {
      // Set value in the writer.
      writer.SetBoolean("enableFullPath", enableFullPath);

      // Continue writing as usual.
      return base.Write(writer);
    }
    /// <summary>
    /// The serialization read method.
    /// </summary>
    public override bool Read(GH_IReader reader)
    {
      // Read value from the reader.
      reader.TryGetBoolean("enableFullPath", ref m_enableFullPath);

      // Handle state changes.
      UpdateMenu();

      // Continue reading as usual.
      return base.Read(reader);
    }

    /// <summary>
    /// The menu item's check mark shows the current mode, and clicking it runs menu_toggleFullPath.
    /// </summary>
    protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
    {
      Menu_AppendItem(menu, "Use Full Paths", new EventHandler(menu_toggleFullPath), true, this.enableFullPath).ToolTipText = "When checked, the component will create attributes based on full layer paths, otherwise it will search all layers for a matching name.";
    }

    /// <summary>
    /// The undo record is made before the flag flips, so undo restores the old mode; the message is
    /// then refreshed and the solution expired so the layer lookup runs again.
    /// </summary>
    private void menu_toggleFullPath(object sender, System.EventArgs e)
    {
      RecordUndoEvent("Explode");
      this.enableFullPath = !enableFullPath;
      UpdateMenu();
      ExpireSolution(true);
    }

    private void UpdateMenu()
    {
      if (this.enableFullPath)
      {
        this.Message = "Layer Full Path";
      }
      else
      {
        this.Message = "Layer Name Only";
      }
    }

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      // Every input is optional, and each DA.GetData below returns false when its input has no
      // data, so only supplied values change the attributes.
      pManager.AddTextParameter("Name", "N", "the object name", GH_ParamAccess.item); pManager[0].Optional = true;

      pManager.AddTextParameter("Layer Name", "L", "The name of the layer the object is on", GH_ParamAccess.item); pManager[1].Optional = true;

      pManager.AddColourParameter("Color", "C", "The object's display color", GH_ParamAccess.item); pManager[2].Optional = true;

      pManager.AddTextParameter("Material Name", "M", "The name of the object's render material", GH_ParamAccess.item); pManager[3].Optional = true;

      pManager.AddTextParameter("Linetype Name", "LT", "The name of the object's linetype", GH_ParamAccess.item); pManager[4].Optional = true;

      pManager.AddIntegerParameter("Group Indices", "GI", "The indices of the groups to which each object belongs", GH_ParamAccess.list); pManager[5].Optional = true;

      pManager.AddNumberParameter("Plot Weight", "PW", "Object Plot Weight in mm.", GH_ParamAccess.item); pManager[6].Optional = true;

      pManager.AddColourParameter("Plot Color", "PC", "The object plot color", GH_ParamAccess.item); pManager[7].Optional = true;

      pManager.AddBooleanParameter("Visibility", "V", "True if the object is visible, false if it's hidden", GH_ParamAccess.item); pManager[8].Optional = true;

      pManager.AddTextParameter("UserData Keys", "UK", "The keys for user data on the object", GH_ParamAccess.list); pManager[9].Optional = true;

      pManager.AddTextParameter("UserData Values", "UV", "The values for user data on the object. List length must match the keys", GH_ParamAccess.list); pManager[10].Optional = true;

    }

    /// <summary>
    /// Registers all the output parameters for this component.
    /// </summary>
    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddGenericParameter("Attributes", "A", "Object Attributes", GH_ParamAccess.item);
    }

    /// <summary>
    /// This is the method that actually does the work.
    /// </summary>
    /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
    /// to store data in output parameters.</param>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      RhinoDoc rhinoDoc = RhinoDoc.ActiveDoc;

      ObjectAttributes objectAttributes = new ObjectAttributes();

      string objectName = "";
      // Inputs are read by parameter name, so these strings must match the names registered above.
      if (DA.GetData("Name", ref objectName))
      {
        objectAttributes.Name = objectName;
      }
      string _layer_name = "";
      if (DA.GetData("Layer Name", ref _layer_name))
      {
        // Name lookup runs first; in full-path mode its result is replaced by FindByFullPath,
        // whose second argument is the value returned when no layer matches, so a path such as
        // "Parent::Child" must match exactly.
        Layer objLayer = rhinoDoc.Layers.FindName(_layer_name);
        int layerIndex = objLayer != null ? objLayer.Index : -1;

        if (this.enableFullPath)
        {
          layerIndex = rhinoDoc.Layers.FindByFullPath(_layer_name, -1);
        }
        // A negative index means no match in either mode; the attributes then keep their default
        // layer.
        if (layerIndex < 0)
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Specified Layer not found.");
        }
        else
        {
          objectAttributes.LayerIndex = layerIndex;
        }
      }

      Color obj_col = Color.Black;
      if (DA.GetData("Color", ref obj_col))
      {
        objectAttributes.ObjectColor = obj_col;
        // Without switching the source to the object, Rhino would keep drawing the object in its
        // layer colour and ignore ObjectColor; the same holds for the plot colour, material,
        // linetype and plot weight sources below.
        objectAttributes.ColorSource = ObjectColorSource.ColorFromObject;
      }

      Color plot_col = Color.Black;
      if (DA.GetData("Plot Color", ref plot_col))
      {
        objectAttributes.PlotColor = plot_col;
        objectAttributes.PlotColorSource = ObjectPlotColorSource.PlotColorFromObject;
      }

      bool visible = true;
      if (DA.GetData("Visibility", ref visible))
      {
        objectAttributes.Visible = visible;
      }

      string matName = "";
      if (DA.GetData("Material Name", ref matName))
      {
        // The first material whose name is exactly equal is used (ordinal, case-sensitive
        // comparison).
        Material mat = rhinoDoc.Materials.FirstOrDefault(m => m.Name == matName);
        if (mat == null)
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Specified Material not found.");
        }
        else
        {
          objectAttributes.MaterialIndex = mat.Index;
          objectAttributes.MaterialSource = ObjectMaterialSource.MaterialFromObject;
        }
      }

      string linetypeName = "";
      if (DA.GetData("Linetype Name", ref linetypeName))
      {
        Linetype linetype = rhinoDoc.Linetypes.FindName(linetypeName);
        int linetypeIndex = linetype != null ? linetype.Index : -1;
        if (linetypeIndex < 0)
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Specified Linetype not found.");
        }
        else
        {
          objectAttributes.LinetypeIndex = linetypeIndex;
          objectAttributes.LinetypeSource = ObjectLinetypeSource.LinetypeFromObject;
        }
      }

      List<int> groupList = new List<int>();
      // Group indices that do not exist yet are created in the document: with 2 groups and an
      // input of 4, groups are added until Count is 5, and then index 4 is assigned.
      if (DA.GetDataList("Group Indices", groupList))
      {
        foreach (int group in groupList)
        {
          while (group >= rhinoDoc.Groups.Count)
          {
            rhinoDoc.Groups.Add();
          }
          objectAttributes.AddToGroup(group);
        }

      }

      // Per the input description the value is in millimetres; it is passed on unchanged.
      double plotWeight = 0.00;
      if (DA.GetData("Plot Weight", ref plotWeight))
      {
        objectAttributes.PlotWeight = plotWeight;
        objectAttributes.PlotWeightSource = ObjectPlotWeightSource.PlotWeightFromObject;
      }

      List<string> keys = new List<string>();
      List<string> values = new List<string>();
      // User strings are set only when both lists have data, with keys and values paired by index;
      // if the lengths differ, a warning is given and no user string is set.
      if (DA.GetDataList("UserData Keys", keys) && DA.GetDataList("UserData Values", values))
      {
        if (keys.Count != values.Count)
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The user data keys and values must have the same number of items");
        }
        else
        {
          for (int i = 0; i < keys.Count; i++)
          {
            objectAttributes.SetUserString(keys[i], values[i]);
          }
        }
      }

      DA.SetData("Attributes", objectAttributes);
    }

    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid => new Guid("285A0AEB-8A6A-4231-B218-19B7639068EF");

    protected override Bitmap Icon => Resources.createAttr;
  }
}
