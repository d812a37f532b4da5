// Stand-in for RhinoCommon's Rhino.Input.RhinoGet: the one-call prompts, each made of the typed getters in
// Custom (points, numbers, strings, objects). Escape gives Cancel, Enter Nothing where it is accepted (the value
// passed in stays), otherwise Success with the value read.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;

namespace Rhino.Input
{
  public enum GetBoxMode { All = 0, Corner = 1, ThreePoint = 2, Vertical = 3, Center = 4 }

  public static partial class RhinoGet
  {
    static Result Finish(GetResult rc) => rc == GetResult.Cancel ? Result.Cancel : rc == GetResult.Nothing ? Result.Nothing : Result.Success;

    public static Result GetString(string prompt, bool acceptNothing, ref string outputString)
    {
      var gs = new GetString();
      gs.SetCommandPrompt(prompt);
      gs.AcceptNothing(acceptNothing);
      if (!string.IsNullOrEmpty(outputString)) gs.SetDefaultString(outputString);
      var rc = gs.Get();
      if (rc == GetResult.String) { outputString = gs.StringResult(); return Result.Success; }
      return Finish(rc);
    }

    public static Result GetNumber(string prompt, bool acceptNothing, ref double outputNumber)
    {
      var gn = new GetNumber();
      gn.SetCommandPrompt(prompt);
      gn.AcceptNothing(acceptNothing);
      if (RhinoMath.IsValidDouble(outputNumber)) gn.SetDefaultNumber(outputNumber);
      var rc = gn.Get();
      if (rc == GetResult.Number) { outputNumber = gn.Number(); return Result.Success; }
      return Finish(rc);
    }

    public static Result GetInteger(string prompt, bool acceptNothing, ref int outputNumber)
    {
      var gi = new GetInteger();
      gi.SetCommandPrompt(prompt);
      gi.AcceptNothing(acceptNothing);
      gi.SetDefaultInteger(outputNumber);
      var rc = gi.Get();
      if (rc == GetResult.Number) { outputNumber = gi.Number(); return Result.Success; }
      return Finish(rc);
    }

    /// <summary>Asks for one of two options (the off and the on name); Enter keeps the value.</summary>
    public static Result GetBool(string prompt, bool acceptNothing, string offPrompt, string onPrompt, ref bool boolValue)
    {
      var go = new GetOption();
      go.SetCommandPrompt(prompt);
      go.SetCommandPromptDefault(boolValue ? onPrompt : offPrompt);
      go.AcceptNothing(acceptNothing);
      int off = go.AddOption(offPrompt), on = go.AddOption(onPrompt);
      var rc = go.Get();
      if (rc == GetResult.Option) { boolValue = go.OptionIndex() == on; return Result.Success; }
      return Finish(rc);
    }

    public static Result GetPoint(string prompt, bool acceptNothing, out Point3d point)
    {
      var gp = new GetPoint();
      gp.SetCommandPrompt(prompt);
      gp.AcceptNothing(acceptNothing);
      var rc = gp.Get();
      point = rc == GetResult.Point ? gp.Point() : Point3d.Unset;
      return Finish(rc);
    }

    public static Result GetOneObject(string prompt, bool acceptNothing, ObjectType filter, out ObjRef rhObject)
    {
      var go = new GetObject();
      go.SetCommandPrompt(prompt);
      go.AcceptNothing(acceptNothing);
      go.GeometryFilter = filter;
      var rc = go.Get();
      rhObject = rc == GetResult.Object ? go.Object(0) : null;
      return Finish(rc);
    }

    public static Result GetLine(out Line line)
    {
      line = Line.Unset;
      var rc = GetPoint("Start of line", false, out var from);
      if (rc != Result.Success) return rc;
      rc = GetPoint("End of line", false, out var to);
      if (rc != Result.Success) return rc;
      line = new Line(from, to);
      return Result.Success;
    }

    /// <summary>A plane from its origin, a point on its X axis and a point towards its Y axis (Enter: parallel to world XY).</summary>
    public static Result GetPlane(out Plane plane)
    {
      plane = Plane.Unset;
      var rc = GetPoint("Plane origin", false, out var origin);
      if (rc != Result.Success) return rc;
      rc = GetPoint("X axis direction. Press Enter for a plane parallel to world XY", true, out var xPoint);
      if (rc == Result.Cancel) return rc;
      if (rc == Result.Nothing) { plane = new Plane(origin, Vector3d.XAxis, Vector3d.YAxis); return Result.Success; }
      rc = GetPoint("Y axis direction", false, out var yPoint);
      if (rc != Result.Success) return rc;
      plane = new Plane(origin, xPoint, yPoint);
      return plane.IsValid ? Result.Success : Result.Failure;
    }

    /// <summary>A rectangle by two opposite corners on a plane parallel to world XY; corners counter-clockwise.</summary>
    public static Result GetRectangle(out Point3d[] corners) => GetRectangle(GetBoxMode.Corner, Point3d.Unset, null, out corners);

    /// <summary>Corner mode: two opposite corners (world XY); ThreePoint: the ends of one edge and a point giving the width.</summary>
    public static Result GetRectangle(GetBoxMode mode, Point3d firstPoint, IEnumerable<string> prompts, out Point3d[] corners)
    {
      corners = null;
      var texts = (prompts ?? Enumerable.Empty<string>()).ToList();
      string Prompt(int i, string fallback) => i < texts.Count && !string.IsNullOrEmpty(texts[i]) ? texts[i] : fallback;
      var p0 = firstPoint;
      Result rc;
      if (!p0.IsValid) { rc = GetPoint(Prompt(0, "First corner of rectangle"), false, out p0); if (rc != Result.Success) return rc; }
      if (mode == GetBoxMode.ThreePoint)
      {
        rc = GetPoint(Prompt(1, "End of first edge"), false, out var p1);
        if (rc != Result.Success) return rc;
        rc = GetPoint(Prompt(2, "Width. Press Enter to use length"), false, out var p2);
        if (rc != Result.Success) return rc;
        var edge = new Line(p0, p1);
        var side = p2 - edge.ClosestPoint(p2, false);
        corners = new[] { p0, p1, p1 + side, p0 + side };
      }
      else
      {
        rc = GetPoint(Prompt(1, "Other corner of rectangle"), false, out var p1);
        if (rc != Result.Success) return rc;
        corners = new[] { p0, new Point3d(p1.X, p0.Y, p0.Z), new Point3d(p1.X, p1.Y, p0.Z), new Point3d(p0.X, p1.Y, p0.Z) };
      }
      return Result.Success;
    }

    /// <summary>A box from two corners of its base (world XY) and a height (a number or a point).</summary>
    public static Result GetBox(out Box box)
    {
      box = Box.Unset;
      var rc = GetRectangle(out var corners);
      if (rc != Result.Success) return rc;
      var gp = new GetPoint();
      gp.SetCommandPrompt("Height");
      gp.AcceptNumber(true, false);
      var got = gp.Get();
      if (got != GetResult.Point && got != GetResult.Number) return Finish(got);
      double height = got == GetResult.Number ? gp.Number() : gp.Point().Z - corners[0].Z;
      var plane = new Plane(corners[0], Vector3d.XAxis, Vector3d.YAxis);
      box = new Box(plane, new Interval(0, corners[2].X - corners[0].X), new Interval(0, corners[2].Y - corners[0].Y), new Interval(0, height));
      return box.IsValid ? Result.Success : Result.Failure;
    }
  }
}
