// Stand-in for Grasshopper's editor inside Rhino: the Grasshopper libraries given to the host are loaded as Rhino's
// Grasshopper loads them (Host.LoadAssembly), and these commands work on one Grasshopper document per Rhino document
// as a canvas would. GhPlace puts an object in it by name (or nickname, or class name) and asks for its inputs, GhSet
// asks for them again, GhAddInput adds an input to a component with variable inputs (the canvas's "+"), GhMenu
// clicks an item of an object's context menu (WinForms: needs a display), GhBake bakes an object into the Rhino
// document, GhSave writes the document to a file, GhUpgrade upgrades its obsolete objects. Each then solves the
// document and prints the object's outputs and messages, and those of the objects downstream of it.
//
// Typed input values: an empty line leaves the input as it is; "-" empties it; values separated by ";" make a list;
// "#2" wires the first output of object #2 in, "#2.Name" its output of that name or nickname; "x,y,z" is a point
// where a point, vector, plane or geometry is asked (a plane at that origin parallel to World XY; three points
// "o x y" make a plane); the id of a Rhino object gives its geometry, referenced from the document; anything else is
// text that the parameter converts as Grasshopper does. A placed slider takes "value" or "min<value<max", a panel its
// text, a toggle true/false, a value list the number of the item to select, another object that keeps a state (as
// Grasshopper's saved states restore it) that state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

namespace RhinoHost
{
  static partial class BuiltInCommands
  {
    static GH_Document s_ghDoc;
    static RhinoDoc s_ghDocOf;

    /// <summary>The Grasshopper document of the Rhino document (a new one for a new Rhino document).</summary>
    internal static GH_Document GhDocument(RhinoDoc doc)
    {
      if (s_ghDoc == null || s_ghDocOf != doc)
      {
        if (s_ghDoc != null) Instances.DocumentServer.RemoveDocument(s_ghDoc);
        s_ghDoc = new GH_Document();
        s_ghDocOf = doc;
        Instances.DocumentServer.AddDocument(s_ghDoc);
      }
      return s_ghDoc;
    }

    internal static string Label(GH_Document gh, IGH_DocumentObject obj) => "#" + (gh.Objects.IndexOf(obj) + 1) + " " + obj.Name;

    static string Ask(string prompt, bool acceptNothing)
    {
      var gs = new GetString();
      gs.SetCommandPrompt(prompt);
      gs.AcceptNothing(acceptNothing);
      var rc = gs.Get();
      return rc == GetResult.String ? gs.StringResult().Trim() : rc == GetResult.Nothing ? "" : null;
    }

    /// <summary>Asks for an object by its number ("#2" or "2"); null when cancelled or unknown.</summary>
    internal static IGH_DocumentObject AskObject(GH_Document gh)
    {
      var text = Ask("Grasshopper object number", false);
      if (text == null) return null;
      var obj = FindObject(gh, text);
      if (obj == null) RhinoApp.WriteLine("No Grasshopper object " + text + ".");
      return obj;
    }

    static IGH_DocumentObject FindObject(GH_Document gh, string text)
      => int.TryParse(text.TrimStart('#'), out int n) && n >= 1 && n <= gh.ObjectCount ? gh.Objects[n - 1] : null;

    /// <summary>Asks for each input of a component, or for the value of a parameter on its own.</summary>
    internal static void AskInputs(GH_Document gh, IGH_DocumentObject obj)
    {
      if (obj is IGH_Component component)
      {
        foreach (var input in component.Params.Input.ToList())
        {
          var line = Ask(input.Name + " (" + input.NickName + ", " + input.TypeName + (input.Access == GH_ParamAccess.list ? " list" : "") + (input.Optional ? ", optional" : "") + ")", true);
          if (line == null) return;
          if (line.Length > 0) SetInput(gh, input, line);
        }
      }
      else if (obj is IGH_Param param)
      {
        var line = Ask("Value of " + param.Name, true);
        if (!string.IsNullOrEmpty(line)) SetValue(gh, param, line);
      }
    }

    static void SetValue(GH_Document gh, IGH_Param param, string line)
    {
      switch (param)
      {
        case GH_NumberSlider slider:
          var parts = line.Split('<').Select(p => decimal.Parse(p.Trim(), CultureInfo.InvariantCulture)).ToArray();
          if (parts.Length == 3) { slider.Slider.Minimum = parts[0]; slider.Slider.Maximum = parts[2]; }
          slider.SetSliderValue(parts.Length == 3 ? parts[1] : parts[0]);
          break;
        case GH_Panel panel: panel.SetUserText(line); break;
        case GH_BooleanToggle toggle: toggle.Value = bool.Parse(line); break;
        case GH_ValueList list: list.SelectItem(int.Parse(line) - 1); break;
        case GH_ColourSwatch swatch: GH_Convert.ToColor(line, out var colour, GH_Conversion.Both); swatch.SwatchColour = colour; break;
        case IGH_StateAwareObject state: state.LoadState(line); break;
        default: SetInput(gh, param, line); break;
      }
    }

    /// <summary>Wires ("#n", "#n.Output") or values (kept as the parameter's own data) for an input.</summary>
    internal static void SetInput(GH_Document gh, IGH_Param param, string line)
    {
      var items = line == "-" ? new string[0] : line.Split(';').Select(s => s.Trim()).ToArray();
      param.RemoveAllSources();
      if (items.Length > 0 && items.All(i => i.StartsWith("#")))
      {
        foreach (var item in items)
        {
          var dot = item.IndexOf('.');
          var source = FindObject(gh, dot < 0 ? item : item.Substring(0, dot));
          var name = dot < 0 ? null : item.Substring(dot + 1);
          var output = source is IGH_Component c
            ? (name == null ? c.Params.Output.FirstOrDefault() : c.Params.Output.FirstOrDefault(p => p.Name == name || p.NickName == name))
            : source as IGH_Param;
          if (output == null) RhinoApp.WriteLine("No output " + item + ".");
          else param.AddSource(output);
        }
        return;
      }
      var set = param.GetType().GetMethod("SetPersistentData", new[] { typeof(object[]) });
      if (set == null) { RhinoApp.WriteLine(param.Name + " takes wires only."); return; }
      set.Invoke(param, new object[] { items.Select(i => Parse(param, i)).ToArray() });
    }

    static object Parse(IGH_Param param, string text)
    {
      if (Guid.TryParse(text, out var id) && RhinoDoc.ActiveDoc?.Objects.FindId(id) is Rhino.DocObjects.RhinoObject rhinoObject)
      {
        var goo = GH_Convert.ToGeometricGoo(rhinoObject.Geometry.Duplicate());
        if (goo == null) return rhinoObject.Geometry.Duplicate();
        goo.ReferenceID = id;
        return goo;
      }
      var type = param.Type;
      bool geometric = type == typeof(GH_Point) || type == typeof(GH_Vector) || type == typeof(GH_Plane) || type == typeof(IGH_GeometricGoo);
      if (!geometric) return text;
      var points = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(p => Point3d.TryParse(p, out var pt) ? pt : Point3d.Unset).ToArray();
      if (points.Length == 0 || points.Any(p => !p.IsValid)) return text;
      if (type == typeof(GH_Plane))
        return points.Length == 3 ? new Plane(points[0], points[1], points[2]) : new Plane(points[0], Vector3d.XAxis, Vector3d.YAxis);
      return type == typeof(GH_Vector) ? (object)new Vector3d(points[0]) : points[0];
    }

    /// <summary>Solves the document again from this object and prints it and what lies downstream of it.</summary>
    internal static void SolveAndPrint(GH_Document gh, IGH_DocumentObject obj)
    {
      obj.ExpireSolution(false);
      gh.NewSolution(false);
      Print(gh, obj);
      if (obj is IGH_ActiveObject active)
        foreach (var downstream in gh.FindAllDownstreamObjects(active).Where(o => o != obj))
          Print(gh, downstream);
    }

    static void Print(GH_Document gh, IGH_DocumentObject obj)
    {
      RhinoApp.WriteLine(Label(gh, obj) + (obj is GH_Component c && !string.IsNullOrEmpty(c.Message) ? " [" + c.Message + "]" : ""));
      var outputs = obj is IGH_Component component ? component.Params.Output : obj is IGH_Param param ? new List<IGH_Param> { param } : new List<IGH_Param>();
      foreach (var output in outputs)
      {
        var data = output.VolatileData;
        var branches = Enumerable.Range(0, data.PathCount).Select(p => (data.PathCount > 1 ? data.get_Path(p) + " " : "") + string.Join("; ", data.get_Branch(p).Cast<object>().Select(g => g?.ToString() ?? "<null>")));
        RhinoApp.WriteLine("  " + output.Name + ": " + string.Join(" | ", branches));
      }
      if (obj is IGH_ActiveObject a)
        foreach (var level in new[] { GH_RuntimeMessageLevel.Error, GH_RuntimeMessageLevel.Warning, GH_RuntimeMessageLevel.Remark })
          foreach (var message in a.RuntimeMessages(level))
            RhinoApp.WriteLine("  " + level + ": " + message);
    }
  }

  class GhPlaceCommand : Command
  {
    public override string EnglishName => "GhPlace";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var gs = new GetString();
      gs.SetCommandPrompt("Name of the Grasshopper object to place");
      if (gs.Get() != GetResult.String) return Result.Cancel;
      var obj = Instances.ComponentServer.EmitObject(gs.StringResult().Trim());
      if (obj == null)
      {
        RhinoApp.WriteLine("No Grasshopper object named \"" + gs.StringResult().Trim() + "\".");
        return Result.Failure;
      }
      var gh = BuiltInCommands.GhDocument(doc);
      gh.AddObject(obj, false);
      BuiltInCommands.AskInputs(gh, obj);
      BuiltInCommands.SolveAndPrint(gh, obj);
      return Result.Success;
    }
  }

  class GhSetCommand : Command
  {
    public override string EnglishName => "GhSet";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var gh = BuiltInCommands.GhDocument(doc);
      var obj = BuiltInCommands.AskObject(gh);
      if (obj == null) return Result.Cancel;
      BuiltInCommands.AskInputs(gh, obj);
      BuiltInCommands.SolveAndPrint(gh, obj);
      return Result.Success;
    }
  }

  class GhMenuCommand : Command
  {
    public override string EnglishName => "GhMenu";

    /// <summary>Prints the object's context menu numbered and clicks the item whose number is typed.</summary>
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var gh = BuiltInCommands.GhDocument(doc);
      var obj = BuiltInCommands.AskObject(gh);
      if (obj == null) return Result.Cancel;
      var menu = new ToolStripDropDownMenu();
      obj.AppendMenuItems(menu);
      var items = menu.Items.OfType<ToolStripMenuItem>().ToList();
      if (items.Count == 0)
      {
        RhinoApp.WriteLine(BuiltInCommands.Label(gh, obj) + " has no menu items.");
        return Result.Nothing;
      }
      for (int i = 0; i < items.Count; i++)
        RhinoApp.WriteLine("  " + (i + 1) + ". " + items[i].Text + (items[i].Checked ? " [x]" : "") + (items[i].Enabled ? "" : " (disabled)"));
      var gi = new GetInteger();
      gi.SetCommandPrompt("Menu item to click");
      gi.SetLowerLimit(1, false);
      gi.SetUpperLimit(Math.Max(1, items.Count), false);
      if (gi.Get() != GetResult.Number) return Result.Cancel;
      items[gi.Number() - 1].PerformClick();
      BuiltInCommands.SolveAndPrint(gh, obj);
      return Result.Success;
    }
  }

  class GhAddInputCommand : Command
  {
    public override string EnglishName => "GhAddInput";

    /// <summary>Adds an input at the end of a component with variable inputs, as the canvas's "+" does.</summary>
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var gh = BuiltInCommands.GhDocument(doc);
      var obj = BuiltInCommands.AskObject(gh);
      if (!(obj is IGH_VariableParameterComponent variable) || !(obj is IGH_Component component)) return obj == null ? Result.Cancel : Result.Nothing;
      int index = component.Params.Input.Count;
      if (!variable.CanInsertParameter(GH_ParameterSide.Input, index)) return Result.Nothing;
      component.Params.RegisterInputParam(variable.CreateParameter(GH_ParameterSide.Input, index), index);
      variable.VariableParameterMaintenance();
      component.Params.OnParametersChanged();
      BuiltInCommands.AskInputs(gh, obj);
      BuiltInCommands.SolveAndPrint(gh, obj);
      return Result.Success;
    }
  }

  class GhBakeCommand : Command
  {
    public override string EnglishName => "GhBake";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var gh = BuiltInCommands.GhDocument(doc);
      var obj = BuiltInCommands.AskObject(gh);
      if (!(obj is IGH_BakeAwareObject bakeable)) return obj == null ? Result.Cancel : Result.Nothing;
      int objects = doc.Objects.Count(), blocks = doc.InstanceDefinitions.Count;
      bakeable.BakeGeometry(doc, new List<Guid>());
      doc.Views.Redraw();
      RhinoApp.WriteLine("Baked: " + (doc.Objects.Count() - objects) + " object(s), " + (doc.InstanceDefinitions.Count - blocks) + " block definition(s) added.");
      if (obj is IGH_ActiveObject active)
        foreach (var message in active.RuntimeMessages(GH_RuntimeMessageLevel.Warning))
          RhinoApp.WriteLine("  Warning: " + message);
      return Result.Success;
    }
  }

  class GhSaveCommand : Command
  {
    public override string EnglishName => "GhSave";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var gs = new GetString();
      gs.SetCommandPrompt("File to save the Grasshopper document to");
      if (gs.Get() != GetResult.String) return Result.Cancel;
      var gh = BuiltInCommands.GhDocument(doc);
      var archive = new GH_IO.Serialization.GH_Archive();
      archive.AppendObject(gh, "Definition");
      var path = gs.StringResult().Trim();
      if (!archive.WriteToFile(path, true, false)) return Result.Failure;
      gh.FilePath = path;
      RhinoApp.WriteLine("Saved " + path + ".");
      return Result.Success;
    }
  }

  class GhUpgradeCommand : Command
  {
    public override string EnglishName => "GhUpgrade";

    /// <summary>
    /// Upgrades the document's obsolete objects, as Grasshopper's menu does: each through the latest upgrader
    /// (IGH_UpgradeObject) of the loaded libraries that upgrades its type.
    /// </summary>
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var gh = BuiltInCommands.GhDocument(doc);
      var upgraders = Instances.ComponentServer.Libraries.SelectMany(l => Host.LoadableTypes(l.Assembly))
        .Where(t => typeof(IGH_UpgradeObject).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
        .Select(t => (IGH_UpgradeObject)Activator.CreateInstance(t)).ToList();
      var upgraded = new List<IGH_DocumentObject>();
      foreach (var obj in gh.Objects.Where(o => o.Obsolete).ToList())
      {
        var label = BuiltInCommands.Label(gh, obj) + " (" + obj.GetType().Name + ")";
        var upgrader = upgraders.Where(u => u.UpgradeFrom == obj.ComponentGuid).OrderByDescending(u => u.Version).FirstOrDefault();
        var result = upgrader?.Upgrade(obj, gh);
        RhinoApp.WriteLine(result == null ? label + " has no upgrade." : label + " upgraded to " + result.GetType().Name + ".");
        if (result != null) upgraded.Add(result);
      }
      if (upgraded.Count == 0) RhinoApp.WriteLine("No obsolete objects upgraded.");
      foreach (var obj in upgraded)
        BuiltInCommands.SolveAndPrint(gh, obj);
      return upgraded.Count > 0 ? Result.Success : Result.Nothing;
    }
  }
}
