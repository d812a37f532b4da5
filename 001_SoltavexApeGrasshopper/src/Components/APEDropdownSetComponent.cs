/*
 * Picks one of several option lists by index, so that one dropdown's choice can set the options of
 * another. SolveInstance reads the index from the first input and gathers a list from each later
 * input. It outputs the chosen list and that input's nickname. The IGH_VariableParameterComponent
 * members let the user add and remove set inputs after the Index input, and they give each new
 * input a "Set" nickname and rename all set inputs by position.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Soltavex.Ape.Core.Elements.Hopper;
using Soltavex.Ape.Grasshopper.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Soltavex.Ape.Grasshopper.Components
{
  public class ApeDropdownSetComponent : GH_Component, IGH_VariableParameterComponent
  {
    public ApeDropdownSetComponent()
      : base("Ape Dropdown Switch", "ADS", "Component that can be used to switch between options list that can be added to a Dropdown component.\rThis can be used to create a dropdown dependent on the result of another dropdown", "Adaptive Parts", "UI Bricks")
    {
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddIntegerParameter("Index", "I", "Index of Options set", GH_ParamAccess.item);
      pManager.AddGenericParameter("Set 0", "0", "Set of values for dropdown options", GH_ParamAccess.list);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddGenericParameter("Options", "O", "Output set of values for dropdown options", GH_ParamAccess.list);
      pManager.AddTextParameter("Set Name", "N", "", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // retrieve the index from the Index port
      int index = -1;
      // Without an index the solve stops before any set is read, so both outputs stay empty.
      if (!DA.GetData(0, ref index)) return;

      // get lists from sets, store and also the names of the set
      List<List<object>> sets = new List<List<object>>();
      List<string> set_names = new List<string>();

      // including a try catch clause for the solution to run properly when items are being deleted
      try
      {
        int count = Params.Input.Count;
        // Input 0 is the Index, so the loop starts at 1 and sets[k] holds the list from input k+1.
        for (int j = 1; j <= count - 1; j++)
        {
          // The nickname is reported rather than the Name, because VariableParameterMaintenance
          // renames Name by position while the nickname keeps what CreateParameter or the user
          // gave it.
          string set_name = Params.Input[j].NickName;
          List<object> _value = new List<object>();
          DA.GetDataList(j, _value);
          sets.Add(_value);
          set_names.Add(set_name);
        }
      }
      catch
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Failed to evaluate");
        return;
      }

      // set selected list as the output and also the name of the set
      DA.SetDataList(0, index >= 0 && index < sets.Count ? sets[index] : null);
      DA.SetData(1, index >= 0 && index < set_names.Count ? set_names[index] : null);
    }

    #region IGH_VariableParameterComponent
    public bool CanInsertParameter(GH_ParameterSide side, int index)
    {
      // Only the input side is variable, and position 0 is refused so the Index input always stays
      // first.
      return side != GH_ParameterSide.Output && index != 0;
    }

    public bool CanRemoveParameter(GH_ParameterSide side, int index)
    {
      return side != GH_ParameterSide.Output && index != 0;
    }

    public IGH_Param CreateParameter(GH_ParameterSide side, int index)
    {
      Param_GenericObject new_input = new Param_GenericObject();
      // Only nicknames of the form "Set x" (two words, first "Set") feed the used-name list, so
      // InventUniqueNickname from the digit characters gives a number not already taken by another
      // set input.
      new_input.NickName    = $"Set {GH_ComponentParamServer.InventUniqueNickname("1234567890", Params.Input.Select(x => x.NickName.Split(' ')).Where(x => x.Length == 2 && x[0] == "Set").Select(x => x[1]).ToList())}";
      new_input.Description = "Set of values for dropdown options";
      return new_input;
    }

    public bool DestroyParameter(GH_ParameterSide side, int index)
    {
      return true;
    }

    public void VariableParameterMaintenance()
    {
      // Position numbering starts at 1, so the first set input is named "Set 1" while its nickname
      // may still read "Set 0". Every set input is made optional and list-access, so an
      // unconnected set does not block the solve.
      for (int i = 1; i <= Params.Input.Count -1; i++)
      {
        IGH_Param param = Params.Input[i];
        param.Optional           = true;
        param.Access             = GH_ParamAccess.list;
        param.Name               = string.Format("Set {0}", i);
        param.Description        = "Set of values for dropdown options";
      }
    }
    #endregion IGH_VariableParameterComponent

    #region Overrides
    protected override System.Drawing.Bitmap Icon => Resources.dropdown2;
    public override Guid ComponentGuid => GHElement.DropdownSwitchComponentID;
    #endregion Overrides
  }
}
