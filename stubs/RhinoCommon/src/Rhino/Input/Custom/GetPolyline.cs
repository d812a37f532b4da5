// Stand-in for RhinoCommon's Rhino.Input.Custom.GetPolyline: typed points until Enter; "cancel" cancels.
using Rhino.Commands;
using Rhino.Geometry;

namespace Rhino.Input.Custom
{
  public partial class GetPolyline
  {
    /// <summary>Success with two points or more; Nothing when Enter comes before the second point.</summary>
    public Result Get(out Polyline polyline)
    {
      polyline = new Polyline();
      while (true)
      {
        var gp = new GetPoint();
        gp.SetCommandPrompt(polyline.Count == 0 ? "Start of polyline" : "Next point of polyline. Press Enter when done");
        gp.AcceptNothing(polyline.Count > 0);
        var r = gp.Get();
        if (r == GetResult.Point) { polyline.Add(gp.Point()); continue; }
        if (r == GetResult.Nothing) return polyline.Count > 1 ? Result.Success : Result.Nothing;
        polyline = null;
        return Result.Cancel;
      }
    }
  }
}
