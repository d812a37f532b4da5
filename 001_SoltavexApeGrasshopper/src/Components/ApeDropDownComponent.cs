/*
 * Backs a dropdown control. The options come from the first input, and the current selection is
 * exposed as a value and an index. The options are unwrapped from their Grasshopper wrappers and
 * kept in DropDownValues. SelectedIndex is the state shared by the component's own context menu,
 * the solve and the IDropDownComponent methods that an outside panel calls. After each solve, and
 * whenever a dropdown is deleted from the document, every output component in the document is
 * expired so it re-reads the choices. Events are subscribed lazily on the first solve and dropped
 * when the document closes. The values, index, name and category are saved and restored with the
 * document.
 */
using ApeCommon.Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Soltavex.Ape.Core.Elements.Hopper;
using Soltavex.Ape.Core.Elements.Hopper.CustomParams;
using Soltavex.Ape.Grasshopper.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Soltavex.Ape.Grasshopper.Components
{
  public class ApeDropdownComponent : GH_Component, IDropDownComponent, IStatusAwareObject
  {
    /// <summary>
    /// Survives between solutions and through Write/Read, and is reset to 0 when the input wiring
    /// changes. It is not clamped, so it can exceed the option count, and the solve then outputs
    /// null for the value.
    /// </summary>
    private int SelectedIndex = 0;
    private string SetName { get; set; }
    private string Group { get; set; }
    /// <summary>
    /// Holds the unwrapped option values in input order. The menu items and the value output are
    /// both built from this list.
    /// </summary>
    private List<object> DropDownValues = new List<object>();
    private bool EventsRegistered = false;
    public ApeDropdownComponent()
      : base("Ape Dropdown", "Ape Dropdown", "This component will create a dropdown control in the Rhino Adaptive Parts Plugin panel. \rThis need not be plugged in to the A.P.E. Input Component", "Adaptive Parts", "UI Bricks")
    {
    }

    #region Events

    private void RegisterEvents(GH_Document document)
    {
      if (!EventsRegistered)
      {
        // Removing the handler before adding it keeps a single subscription on the parameter
        // server even if the flag and the actual subscriptions disagree.
        Params.ParameterSourcesChanged -= OnParamSourcesChanged;
        Params.ParameterSourcesChanged += OnParamSourcesChanged;
        document.ContextChanged += Document_ContextChanged;
        document.ObjectsDeleted += Document_ObjectsDeleted;
        EventsRegistered = true;
      }
    }

    private void Document_ObjectsDeleted(object sender, GH_DocObjectEventArgs e)
    {
      foreach (var obj in e.Objects)
      {
        // One deleted dropdown is enough to refresh the outputs, so the loop returns after the
        // first match instead of expiring the outputs once for each dropdown deleted.
        if (obj.ComponentGuid == GHElement.DropdownComponentID)
        {
          ExpireOutputComponents(e.Document);
          return;
        }
      }
    }

    private void Document_ContextChanged(object sender, GH_DocContextEventArgs e)
    {
      if (e.Context == GH_DocumentContext.Close)
      {
        DeregisterEvents(e.Document);
      }
    }

    private void DeregisterEvents(GH_Document document)
    {
      if (EventsRegistered)
      {
        // Clearing EventsRegistered lets the next solve in an open document subscribe again.
        Params.ParameterSourcesChanged -= OnParamSourcesChanged;
        document.ObjectsDeleted -= Document_ObjectsDeleted;
        EventsRegistered = false;
      }
    }

    private void OnParamSourcesChanged(object sender, GH_ParamServerEventArgs e)
    {
      // A rewired input may bring a different option list, so the selection goes back to the first
      // item and the stored values are emptied until the next solve refills them.
      SelectedIndex = 0;
      DropDownValues = new List<object>();
      AppendAdditionalMenuItems(new System.Windows.Forms.ToolStripDropDown());
    }
    #endregion Events

    #region Component Methods

    private List<IGH_DocumentObject> GetOutputComponentsInDoc(GH_Document document)
    {
      // A component not yet in a document has no outputs to refresh, so an empty list is returned.
      if (document == null) return new List<IGH_DocumentObject>();
      IEnumerable<IGH_DocumentObject> query = from x in document.Objects
                                              where x.ComponentGuid == GHElement.OutputComponentID
                                              select x;
      if (query == null) return null;
      return query.ToList();
    }

    private void ExpireOutputComponents(GH_Document document)
    {
      foreach (IGH_DocumentObject obj in GetOutputComponentsInDoc(document))
      {
        obj.ExpireSolution(true);
      }
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddGenericParameter("Options", "O", "List of options that should show up in dropdown control", GH_ParamAccess.list);
      // The nicknames are the first letters, "N" and "C". The empty-string defaults let the solve
      // run when Name or Category is left unconnected.
      pManager.AddTextParameter("Name", "Name"[0].ToString(), "Name of the control to be shown in UI", GH_ParamAccess.item, "");
      pManager.AddTextParameter("Category", "Category"[0].ToString(), "Categorize controls under one name in UI Panel", GH_ParamAccess.item, "");

    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddGenericParameter("Output", "O", "", GH_ParamAccess.item);
      pManager.AddIntegerParameter("Index", "I", "", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // Subscriptions wait until the first solve, which is the first point at which the owning
      // document is known.
      if (!EventsRegistered && OnPingDocument() != null)
      {
        RegisterEvents(OnPingDocument());
      }
      List<object> options = new List<object>();
      // With no options connected the solve stops, and both outputs stay empty.
      if (!DA.GetDataList(0, options)) return;
      string name = "";
      string cat = "";
      DA.GetData(1, ref name);
      DA.GetData(2, ref cat);
      SetName = name;
      Group = cat;
      List<object> values = new List<object>();
      foreach (var item in options)
      { // extract the values from the IGH_Goo list
        // Items that are not IGH_Goo are skipped. Each wrapped item is reduced to its underlying
        // object, so the menu text and the value output use that object rather than the wrapper.
        if (item is IGH_Goo goo)
        {
          goo.CastTo(out object _value);
          values.Add(_value);
        }
      }
      DropDownValues = values;
      AppendAdditionalMenuItems(new System.Windows.Forms.ToolStripDropDown());

      // With options a, b and c and SelectedIndex 1, the outputs are b and 1. If a restored
      // SelectedIndex of 5 is still present, the outputs are null and 5.
      DA.SetData(0, SelectedIndex < DropDownValues.Count ? DropDownValues[SelectedIndex] : null);
      DA.SetData(1, SelectedIndex);

      if (OnPingDocument() != null)
      {
        // The output components are expired after this component's outputs are set, so when they
        // recompute they read the new selection.
        ExpireOutputComponents(OnPingDocument());
      }
    }
    #endregion Component Methods

    public override void AppendAdditionalMenuItems(System.Windows.Forms.ToolStripDropDown menu)
    {
      for (int i = 0; i < DropDownValues.Count; i++)
      {
        // One menu entry per value, labelled with the value's ToString. The handler reads the
        // position back from the Tag instead of capturing i.
        System.Windows.Forms.ToolStripMenuItem item = GH_DocumentObject.Menu_AppendItem(menu, DropDownValues[i].ToString(), delegate (object sender, EventArgs e)
        {
          System.Windows.Forms.ToolStripMenuItem senderItem = sender as System.Windows.Forms.ToolStripMenuItem;

          int index;
          if (senderItem.Tag != null && Int32.TryParse(senderItem.Tag.ToString(), out index))
          {
            SelectedIndex = index; // set the list item based on the index in the menu item Tag
          }
          // Expiring with recompute reruns SolveInstance, which pushes the new index to the
          // outputs and refreshes the output components.
          ExpireSolution(true);
        });
        item.CheckOnClick = true;
        // The Tag holds the list position that the click handler parses back into SelectedIndex,
        // and Checked marks the entry that matches the current selection.
        item.Tag = i;
        item.Checked = i == SelectedIndex;
      }
      base.AppendAdditionalMenuItems(menu);
    }

    #region IDropDownComponent
    /// <summary>
    /// Retrieves IGH_Goo list from the Options port
    /// </summary>
    /// <returns>Input Options IGH_Goo list</returns>
    public List<object> GetDropdownValues()
    {
      // Only CollectData runs, with no compute, so the raw collected input is read without a
      // solve. Data from every branch is flattened into one list. The CastTo result is not
      // checked, so whatever object it produced is added.
      Params.Input[0].CollectData();
      List<object> _options = new List<object>();
      foreach (var item in Params.Input[0].VolatileData.AllData(false))
      {
        item.CastTo(out object obj);
        _options.Add(obj);
      }
      return _options;
    }

    /// <summary>
    /// Retrieves the control name from Name Port
    /// </summary>
    /// <returns>Control Name String</returns>
    public string GetControlName()
    {
      // Collect and compute refresh the Name input outside a solve. Only the first item counts, a
      // null item gives null, items that do not cast to text are skipped, and empty data returns
      // null.
      Params.Input[1].CollectData();
      Params.Input[1].ComputeData();
      IGH_StructureEnumerator data = Params.Input[1].VolatileData.AllData(false);
      var names = new List<string>();
      foreach (var goo in data)
      {
        if (goo == null) names.Add(null);
        else if (goo.CastTo(out string name))
          names.Add(name);
      }
      if (names.Count > 0) return names[0];
      else return null;
    }

    /// <summary>
    /// Retrieves the current selected index
    /// </summary>
    /// <returns>Current selected index</returns>
    public int GetCurrentIndex()
    {
      return SelectedIndex;
    }

    /// <summary>
    /// Gets the current value of the component
    /// </summary>
    /// <returns>the current value</returns>
    public object GetCurrentValue()
    {
      // Reads back the value the last solve wrote to the first output, using the same rules as
      // GetControlName: first item, null kept, empty gives null.
      Params.Output[0].CollectData();
      Params.Output[0].ComputeData();
      var values = new List<object>();
      foreach (var goo in Params.Output[0].VolatileData.AllData(false))
      {
        if (goo == null) values.Add(null);
        else if (goo.CastTo(out object value))
          values.Add(value);
      }
      if (values.Count > 0) return values[0];
      else return null;
    }

    /// <summary>
    /// Selects the item at the given index
    /// </summary>
    public void SelectItem(int index)
    {
      // An index of -1 or one past the end of the options is ignored. Otherwise the component
      // resolves again and the first output is re-collected so that callers see the new value at
      // once.
      if (index != -1 && index < DropDownValues.Count)
      {
        SelectedIndex = index;
        ExpireSolution(true);
        Params.Output[0].CollectData();
        Params.Output[0].ComputeData();
      }
    }
    #endregion IDropDownComponent

    #region Overrides
    protected override System.Drawing.Bitmap Icon => Resources.dropdown1;
    public override Guid ComponentGuid => GHElement.DropdownComponentID;

    #region IO
    public override bool Write(GH_IO.Serialization.GH_IWriter writer)
    {
      // The values are written as a byte blob and the index as a 64-bit integer. Read uses the
      // same keys and converts the index back to int.
      writer.SetByteArray("DropdownValues", Soltavex.Ape.CommonUtils.General.ConvertToBytes(DropDownValues));
      writer.SetInt64("SelectedIndex", SelectedIndex);
      writer.SetString("SetName", SetName);
      writer.SetString("Group", Group);
      return base.Write(writer);
    }
    public override bool Read(GH_IO.Serialization.GH_IReader reader)
    {
      // Each key is read only if present, so a file that lacks some of them keeps the current
      // values for those fields.
      if (reader.ItemExists("DropdownValues"))
      {
        byte[] vl = reader.GetByteArray("DropdownValues");
        if (vl != null)
        {
          DropDownValues = Soltavex.Ape.CommonUtils.General.CreateFromBytes<List<object>>(vl);
        }
      }
      long idx = -1;
      if (reader.TryGetInt64("SelectedIndex", ref idx))
      {
        SelectedIndex = (int)idx;
      }
      string seName = null, grp = null;
      if (reader.TryGetString("SetName", ref seName))
      {
        SetName = seName;
      }
      if (reader.TryGetString("Group", ref grp))
      {
        Group = grp;
      }
      return base.Read(reader);
    }
    #endregion IO

    #endregion Overrides

    public string GetControlCategory()
    {
      Params.Input[2].CollectData();
      Params.Input[2].ComputeData();
      IGH_StructureEnumerator data = Params.Input[2].VolatileData.AllData(false);
      var names = new List<string>();
      foreach (var goo in data)
      {
        if (goo == null) names.Add(null);
        else if (goo.CastTo(out string name))
          names.Add(name);
      }
      // When the Category input yields nothing, the category stored by the last solve or read from
      // the file is returned instead of null.
      if (names.Count > 0) return names[0];
      else return Group;
    }
  }//class
}//NS
