// Stand-in for the few Rhino commands that make the input objects of the plug-ins' commands (Line, Polyline,
// Circle, Box, PlaneSrf), Delete, and List, which prints the document's objects. They ask as Rhino's own do.
using System;
using System.Collections.Generic;
using System.Globalization;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

namespace RhinoHost
{
  static partial class BuiltInCommands
  {
    static bool s_created;

    /// <summary>Every command class of the host, made and registered once per process.</summary>
    internal static void Create()
    {
      if (s_created)
        return;
      s_created = true;
      Host.CreateCommands(typeof(BuiltInCommands).Assembly);
    }

    /// <summary>Asks for a point (and a number when acceptNumber); returns the getter's result.</summary>
    internal static GetResult AskPoint(string prompt, out Point3d point, bool acceptNumber = false) => AskPoint(prompt, out point, out _, acceptNumber);

    internal static GetResult AskPoint(string prompt, out Point3d point, out double number, bool acceptNumber)
    {
      var gp = new GetPoint();
      gp.SetCommandPrompt(prompt);
      gp.AcceptNumber(acceptNumber, false);
      var rc = gp.Get();
      point = rc == GetResult.Point ? gp.Point() : Point3d.Unset;
      number = rc == GetResult.Number ? gp.Number() : RhinoMath.UnsetValue;
      return rc;
    }

    internal static Result Done(RhinoDoc doc, Guid id)
    {
      if (id == Guid.Empty)
        return Result.Failure;
      doc.Views.Redraw();
      return Result.Success;
    }
  }

  class LineCommand : Command
  {
    public override string EnglishName => "Line";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      if (BuiltInCommands.AskPoint("Start of line", out var from) != GetResult.Point)
        return Result.Cancel;
      if (BuiltInCommands.AskPoint("End of line", out var to) != GetResult.Point)
        return Result.Cancel;
      return BuiltInCommands.Done(doc, doc.Objects.AddLine(from, to));
    }
  }

  class PolylineCommand : Command
  {
    public override string EnglishName => "Polyline";

    /// <summary>Points until Enter; the Close option (from the third point on) closes it and ends.</summary>
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var points = new List<Point3d>();
      while (true)
      {
        var gp = new GetPoint();
        gp.SetCommandPrompt(points.Count == 0 ? "Start of polyline" : "Next point of polyline. Press Enter when done");
        gp.AcceptNothing(points.Count >= 2);
        if (points.Count >= 3)
          gp.AddOption("Close");
        var rc = gp.Get();
        if (rc == GetResult.Point)
        {
          points.Add(gp.Point());
          continue;
        }
        if (rc == GetResult.Option)
          points.Add(points[0]);
        else if (rc != GetResult.Nothing)
          return Result.Cancel;
        break;
      }
      return BuiltInCommands.Done(doc, doc.Objects.AddPolyline(points));
    }
  }

  class CircleCommand : Command
  {
    public override string EnglishName => "Circle";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      if (BuiltInCommands.AskPoint("Center of circle", out var center) != GetResult.Point)
        return Result.Cancel;
      var rc = BuiltInCommands.AskPoint("Radius", out var p, out double radius, true);
      if (rc != GetResult.Point && rc != GetResult.Number)
        return Result.Cancel;
      if (rc == GetResult.Point)
        radius = new Point3d(p.X, p.Y, center.Z).DistanceTo(center);
      if (radius <= 0)
        return Result.Failure;
      return BuiltInCommands.Done(doc, doc.Objects.AddCircle(new Circle(center, radius)));
    }
  }

  class BoxCommand : Command
  {
    public override string EnglishName => "Box";

    /// <summary>A world-aligned box: two corners of its base, then its height (a number or a point).</summary>
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      if (BuiltInCommands.AskPoint("First corner of base", out var a) != GetResult.Point)
        return Result.Cancel;
      if (BuiltInCommands.AskPoint("Other corner of base", out var b) != GetResult.Point)
        return Result.Cancel;
      var rc = BuiltInCommands.AskPoint("Height", out var h, out double height, true);
      if (rc != GetResult.Point && rc != GetResult.Number)
        return Result.Cancel;
      if (rc == GetResult.Point)
        height = h.Z - a.Z;
      var bbox = new BoundingBox(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Min(a.Z, a.Z + height),
                                 Math.Max(a.X, b.X), Math.Max(a.Y, b.Y), Math.Max(a.Z, a.Z + height));
      return BuiltInCommands.Done(doc, doc.Objects.AddBox(new Box(bbox)));
    }
  }

  class PlaneSrfCommand : Command
  {
    public override string EnglishName => "PlaneSrf";

    /// <summary>A rectangle in the world XY plane by two corners, or with the 3Point option by an edge and a width.</summary>
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var gp = new GetPoint();
      gp.SetCommandPrompt("First corner of plane");
      gp.AddOption("3Point");
      var rc = gp.Get();
      if (rc == GetResult.Option)
        return ThreePoint(doc);
      if (rc != GetResult.Point)
        return Result.Cancel;
      var a = gp.Point();
      if (BuiltInCommands.AskPoint("Other corner", out var b) != GetResult.Point)
        return Result.Cancel;
      var plane = Plane.WorldXY;
      // The plane is World XY raised to the first corner's height, so the rectangle is always
      // level. Rhino's PlaneSrf instead draws in the active construction plane, which gives a
      // different result when that plane is not parallel to World Top.
      plane.Origin = new Point3d(0, 0, a.Z);
      var surface = new PlaneSurface(plane, new Interval(Math.Min(a.X, b.X), Math.Max(a.X, b.X)), new Interval(Math.Min(a.Y, b.Y), Math.Max(a.Y, b.Y)));
      return BuiltInCommands.Done(doc, doc.Objects.AddSurface(surface));
    }

    static Result ThreePoint(RhinoDoc doc)
    {
      if (BuiltInCommands.AskPoint("Start of edge", out var a) != GetResult.Point)
        return Result.Cancel;
      if (BuiltInCommands.AskPoint("End of edge", out var b) != GetResult.Point)
        return Result.Cancel;
      if (BuiltInCommands.AskPoint("Width", out var c) != GetResult.Point)
        return Result.Cancel;
      var plane = new Plane(a, b, c);
      if (!plane.IsValid)
        return Result.Failure;
      plane.ClosestParameter(c, out _, out double width);
      var surface = new PlaneSurface(plane, new Interval(0, a.DistanceTo(b)), new Interval(0, width));
      return BuiltInCommands.Done(doc, doc.Objects.AddSurface(surface));
    }
  }

  class DeleteCommand : Command
  {
    public override string EnglishName => "Delete";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var go = new GetObject();
      go.SetCommandPrompt("Select objects to delete");
      go.GetMultiple(1, 0);
      if (go.CommandResult() != Result.Success)
        return go.CommandResult();
      foreach (var objRef in go.Objects())
        doc.Objects.Delete(objRef, true);
      doc.Views.Redraw();
      return Result.Success;
    }
  }

  class ListCommand : Command
  {
    public override string EnglishName => "List";

    /// <summary>One line per object: id, geometry type, layer and name.</summary>
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      int count = 0;
      foreach (var obj in doc.Objects)
      {
        var layer = doc.Layers[obj.Attributes.LayerIndex];
        RhinoApp.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0}  {1}  layer=\"{2}\"  name=\"{3}\"{4}", obj.Id, obj.Geometry?.GetType().Name ?? obj.ObjectType.ToString(),
          layer?.FullPath ?? "", obj.Attributes.Name ?? "", obj.IsHidden ? "  hidden" : obj.IsLocked ? "  locked" : ""));
        count++;
      }
      RhinoApp.WriteLine(count + " object(s).");
      return Result.Success;
    }
  }
}
