// Stand-in for RhinoCommon's Rhino.Geometry.AreaMassProperties and VolumeMassProperties: exact for plane
// surfaces, planar polylines and polyhedra; other shapes are integrated over samples or their plain mesh.
using System;
using System.Linq;

namespace Rhino.Geometry
{
  public partial class AreaMassProperties
  {
    AreaMassProperties(double area, Point3d centroid) { Area = area; Centroid = centroid; }
    public double Area { get; }
    public Point3d Centroid { get; }

    public static AreaMassProperties Compute(Surface surface)
    {
      if (surface == null) return null;
      if (surface is BrepFace face) return Compute(face.DuplicateFace(false));
      if (surface is PlaneSurface ps)
      {
        var du = ps.Domain(0); var dv = ps.Domain(1);
        return new AreaMassProperties(Math.Abs(du.Length * dv.Length), ps.PointAt(du.Mid, dv.Mid));
      }
      // A surface that is not a plane surface is split into 32 by 32 cells. Each cell counts as
      // the parallelogram on its corner points, so a curved surface gets an approximate area and
      // centroid, coarser than RhinoCommon's.
      const int n = 32; var u = surface.Domain(0); var v = surface.Domain(1);
      double area = 0; var c = new Vector3d();
      for (int i = 0; i < n; i++)
        for (int j = 0; j < n; j++)
        {
          var p00 = surface.PointAt(u.ParameterAt((double)i / n), v.ParameterAt((double)j / n));
          var p10 = surface.PointAt(u.ParameterAt((double)(i + 1) / n), v.ParameterAt((double)j / n));
          var p01 = surface.PointAt(u.ParameterAt((double)i / n), v.ParameterAt((double)(j + 1) / n));
          var pm = surface.PointAt(u.ParameterAt((i + 0.5) / n), v.ParameterAt((j + 0.5) / n));
          double a = Vector3d.CrossProduct(p10 - p00, p01 - p00).Length;
          area += a; c += (Vector3d)pm * a;
        }
      return area > 0 ? new AreaMassProperties(area, (Point3d)(c / area)) : null;
    }
    public static AreaMassProperties Compute(Brep brep)
    {
      // Area here comes from the stub's coarse brep mesh, which fills each planar face to its
      // outer loop without cutting holes. A face with openings therefore counts the openings as
      // well, unlike RhinoCommon.
      var meshes = Mesh.CreateFromBrep(brep, MeshingParameters.Default);
      if (meshes == null) return null;
      var m = new Mesh(); m.Append(meshes);
      return Compute(m);
    }
    public static AreaMassProperties Compute(Mesh mesh)
    {
      if (mesh == null) return null;
      double area = 0; var c = new Vector3d();
      foreach (var f in mesh.Faces)
        foreach (var (a, b, d) in mesh.Triangles(f))
        {
          double t = 0.5 * Vector3d.CrossProduct(b - a, d - a).Length;
          area += t; c += ((Vector3d)a + (Vector3d)b + (Vector3d)d) / 3.0 * t;
        }
      return area > 0 ? new AreaMassProperties(area, (Point3d)(c / area)) : null;
    }
    /// <summary>Area enclosed by a closed planar curve.</summary>
    public static AreaMassProperties Compute(Curve closedPlanarCurve)
    {
      if (closedPlanarCurve == null || !closedPlanarCurve.IsClosed || !closedPlanarCurve.TryGetPlane(out var plane)) return null;
      var pts = closedPlanarCurve.SamplePoints(64).Select(p => { plane.ClosestParameter(p, out var s, out var t); return new Point2d(s, t); }).ToList();
      double a = 0, cx = 0, cy = 0;
      for (int i = 0; i < pts.Count - 1; i++)
      {
        double cr = pts[i].X * pts[i + 1].Y - pts[i + 1].X * pts[i].Y;
        a += cr; cx += (pts[i].X + pts[i + 1].X) * cr; cy += (pts[i].Y + pts[i + 1].Y) * cr;
      }
      a *= 0.5;
      if (a == 0) return null;
      return new AreaMassProperties(Math.Abs(a), plane.PointAt(cx / (6 * a), cy / (6 * a)));
    }
    public static AreaMassProperties Compute(GeometryBase geometry)
    {
      switch (geometry)
      {
        case Brep b: return Compute(b);
        case Extrusion e: return Compute(e.ToBrep());
        case Surface s: return Compute(s);
        case Mesh m: return Compute(m);
        case Curve c: return Compute(c);
        default: return null;
      }
    }
  }

  public partial class VolumeMassProperties
  {
    VolumeMassProperties(double volume, Point3d centroid) { Volume = volume; Centroid = centroid; }
    public double Volume { get; }
    public Point3d Centroid { get; }
    public static VolumeMassProperties Compute(Brep brep)
    {
      var meshes = Mesh.CreateFromBrep(brep, MeshingParameters.Default);
      if (meshes == null) return null;
      var m = new Mesh(); m.Append(meshes);
      return Compute(m);
    }
    public static VolumeMassProperties Compute(Mesh mesh)
    {
      if (mesh == null) return null;
      double v = 0; var c = new Vector3d();
      foreach (var f in mesh.Faces)
        foreach (var (a, b, d) in mesh.Triangles(f))
        {
          double t = (Vector3d)a * Vector3d.CrossProduct((Vector3d)b, (Vector3d)d) / 6.0;
          v += t; c += ((Vector3d)a + (Vector3d)b + (Vector3d)d) / 4.0 * t;
        }
      return v != 0 ? new VolumeMassProperties(Math.Abs(v), (Point3d)(c / v)) : null;
    }
    public static VolumeMassProperties Compute(Extrusion extrusion) => Compute(extrusion?.ToBrep());
  }
}
