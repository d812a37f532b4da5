// Stand-in for RhinoCommon's Rhino.Input.RhinoGet (points, objects, lines, boxes, rectangles) and GetBoxMode: each asks its points
// or objects through the typed answers of Rhino.Input.Custom. Success when answered, Nothing on Enter where
// nothing is accepted, Cancel otherwise. Rectangles and boxes stand on the world XY plane through their first
// point, except the three-point rectangle, which stands on its first edge.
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
    static Result Answer(GetResult r, GetResult wanted) => r == wanted ? Result.Success : r == GetResult.Nothing ? Result.Nothing : Result.Cancel;

    static Result Point(string prompt, bool acceptNothing, Point3d basePoint, out Point3d point)
    {
      var gp = new GetPoint();
      gp.SetCommandPrompt(prompt);
      gp.AcceptNothing(acceptNothing);
      if (basePoint.IsValid) gp.SetBasePoint(basePoint, true);
      var rc = Answer(gp.Get(), GetResult.Point);
      point = rc == Result.Success ? gp.Point() : Point3d.Unset;
      return rc;
    }

    public static Result GetPoint(string prompt, bool acceptNothing, out Point3d point) => Point(prompt, acceptNothing, Point3d.Unset, out point);

    public static Result GetOneObject(string prompt, bool acceptNothing, ObjectType filter, out ObjRef rhObject)
    {
      rhObject = null;
      var go = new GetObject();
      go.SetCommandPrompt(prompt);
      go.GeometryFilter = filter;
      go.AcceptNothing(acceptNothing);
      var rc = Answer(go.Get(), GetResult.Object);
      if (rc == Result.Success) rhObject = go.Object(0);
      return rc;
    }

    public static Result GetLine(out Line line) => new GetLine().Get(out line);

    /// <summary>Two corners of the base, then the height as a number or a point.</summary>
    public static Result GetBox(out Box box)
    {
      box = Box.Unset;
      var rc = Point("First corner of base", false, Point3d.Unset, out var a);
      if (rc != Result.Success) return rc;
      rc = Point("Other corner of base", false, a, out var b);
      if (rc != Result.Success) return rc;
      var gp = new GetPoint();
      gp.SetCommandPrompt("Height");
      gp.AcceptNumber(true, false);
      var r = gp.Get();
      if (r != GetResult.Point && r != GetResult.Number) return Answer(r, GetResult.Point);
      double h = r == GetResult.Number ? gp.Number() : gp.Point().Z - a.Z;
      var plane = Plane.WorldXY; plane.Origin = a;
      box = new Box(plane, new Interval(0, b.X - a.X), new Interval(0, b.Y - a.Y), new Interval(0, h));
      return Result.Success;
    }

    public static Result GetRectangle(out Point3d[] corners) => GetRectangle(GetBoxMode.Corner, Point3d.Unset, null, out corners);

    /// <summary>Corner mode: two opposite corners. Three-point mode: the two ends of an edge, then a point giving the width.</summary>
    public static Result GetRectangle(GetBoxMode mode, Point3d firstPoint, IEnumerable<string> prompts, out Point3d[] corners)
    {
      corners = null;
      var p = prompts?.ToList() ?? new List<string>();
      string Prompt(int i, string fallback) => i < p.Count && !string.IsNullOrEmpty(p[i]) ? p[i] : fallback;
      var a = firstPoint; var rc = Result.Success;
      if (!a.IsValid) rc = Point(Prompt(0, mode == GetBoxMode.ThreePoint ? "Start of edge" : "First corner of rectangle"), false, Point3d.Unset, out a);
      if (rc != Result.Success) return rc;
      rc = Point(Prompt(1, mode == GetBoxMode.ThreePoint ? "End of edge" : "Other corner"), false, a, out var b);
      if (rc != Result.Success) return rc;
      if (mode != GetBoxMode.ThreePoint)
      {
        corners = new[] { a, new Point3d(b.X, a.Y, a.Z), new Point3d(b.X, b.Y, a.Z), new Point3d(a.X, b.Y, a.Z) };
        return Result.Success;
      }
      rc = Point(Prompt(2, "Width"), false, b, out var c);
      if (rc != Result.Success) return rc;
      var edge = b - a; edge.Unitize();
      var w = (c - a) - ((c - a) * edge) * edge;
      corners = new[] { a, b, b + w, a + w };
      return Result.Success;
    }
  }
}
