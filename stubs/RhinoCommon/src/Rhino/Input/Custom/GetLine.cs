// Stand-in for RhinoCommon's Rhino.Input.Custom.GetLine and GetLineMode: a line from two typed points.
using Rhino.Geometry;

namespace Rhino.Input.Custom
{
  public enum GetLineMode { TwoPoint = 0 }

  public partial class GetLine
  {
    public GetLineMode GetLineMode { get; set; }
    /// <summary>Asks for the start and the end point whatever the mode; Cancel or Nothing if either is not given.</summary>
    public Commands.Result Get(out Line line)
    {
      line = Line.Unset;
      var gp = new GetPoint();
      gp.SetCommandPrompt("Start of line");
      if (gp.Get() != GetResult.Point) return gp.CommandResult() == Commands.Result.Cancel ? Commands.Result.Cancel : Commands.Result.Nothing;
      var start = gp.Point();
      gp = new GetPoint();
      gp.SetCommandPrompt("End of line");
      gp.SetBasePoint(start, true);
      if (gp.Get() != GetResult.Point) return gp.CommandResult() == Commands.Result.Cancel ? Commands.Result.Cancel : Commands.Result.Nothing;
      line = new Line(start, gp.Point());
      return Commands.Result.Success;
    }
  }
}
