// Stand-in for RhinoCommon's Rhino.Input.RhinoGet: one-call prompts built on the typed-line getters of Rhino.Input.Custom.
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input.Custom;

namespace Rhino.Input
{
  public static partial class RhinoGet
  {
    /// <summary>The current value is the default: Enter keeps it (Nothing when acceptNothing), a number replaces it.</summary>
    public static Result GetInteger(string prompt, bool acceptNothing, ref int outputNumber)
    {
      var gi = new GetInteger(); gi.SetCommandPrompt(prompt); gi.SetDefaultInteger(outputNumber); gi.AcceptNothing(acceptNothing);
      var r = gi.Get();
      if (r == GetResult.Number) outputNumber = gi.Number();
      return r == GetResult.Cancel ? Result.Cancel : r == GetResult.Nothing ? Result.Nothing : Result.Success;
    }

    public static Result GetNumber(string prompt, bool acceptNothing, ref double outputNumber)
    {
      var gn = new GetNumber(); gn.SetCommandPrompt(prompt); gn.SetDefaultNumber(outputNumber); gn.AcceptNothing(acceptNothing);
      var r = gn.Get();
      if (r == GetResult.Number) outputNumber = gn.Number();
      return r == GetResult.Cancel ? Result.Cancel : r == GetResult.Nothing ? Result.Nothing : Result.Success;
    }

    public static Result GetString(string prompt, bool acceptNothing, ref string outputString)
    {
      var gs = new GetString(); gs.SetCommandPrompt(prompt); if (outputString != null) gs.SetDefaultString(outputString); gs.AcceptNothing(acceptNothing);
      var r = gs.Get();
      if (r == GetResult.String) outputString = gs.StringResult();
      return r == GetResult.Cancel ? Result.Cancel : r == GetResult.Nothing ? Result.Nothing : Result.Success;
    }

    /// <summary>Typing the off or on word sets the value; Enter keeps it.</summary>
    public static Result GetBool(string prompt, bool acceptNothing, string offPrompt, string onPrompt, ref bool boolValue)
    {
      var go = new GetOption(); go.SetCommandPrompt(prompt); go.SetCommandPromptDefault(boolValue ? onPrompt : offPrompt); go.AcceptNothing(acceptNothing);
      int off = go.AddOption(offPrompt), on = go.AddOption(onPrompt);
      var r = go.Get();
      if (r == GetResult.Option) boolValue = go.OptionIndex() == on;
      return r == GetResult.Cancel ? Result.Cancel : r == GetResult.Nothing ? Result.Nothing : Result.Success;
    }

    /// <summary>A plane from three typed points: its origin, a point on its x-axis and a point on its positive y side.</summary>
    public static Result GetPlane(out Plane plane)
    {
      plane = Plane.Unset;
      var pts = new Point3d[3];
      string[] prompts = { "Plane origin", "Point on x-axis", "Point on plane's positive y side" };
      for (int i = 0; i < 3; i++)
      {
        var gp = new GetPoint(); gp.SetCommandPrompt(prompts[i]);
        if (gp.Get() != GetResult.Point) return Result.Cancel;
        pts[i] = gp.Point();
      }
      plane = new Plane(pts[0], pts[1], pts[2]);
      return plane.IsValid ? Result.Success : Result.Failure;
    }
  }
}
