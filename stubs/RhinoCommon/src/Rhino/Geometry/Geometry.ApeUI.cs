// Stand-in for RhinoCommon's Curve.Degree, SetStartPoint and SetEndPoint, Mesh.Ngons, Vector3d.Multiply(double,
// Vector3d) and BrepLoop as geometry. Lines, polylines and NURBS curves
// move their end point or control point; other curves refuse. Meshes here have no n-gons.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
  public partial class Curve
  {
    /// <summary>
    /// Curves without their own override report 1 when piecewise linear and 3 otherwise.
    /// RhinoCommon reports each curve's actual degree.
    /// </summary>
    public virtual int Degree => IsPiecewiseLinear ? 1 : 3;
    public virtual bool SetStartPoint(Point3d point) => false;
    public virtual bool SetEndPoint(Point3d point) => false;
  }

  public partial class LineCurve
  {
    public override bool SetStartPoint(Point3d point) { Line = new Line(point, m_line.To); return true; }
    public override bool SetEndPoint(Point3d point) { Line = new Line(m_line.From, point); return true; }
  }

  public partial class PolylineCurve
  {
    public override bool SetStartPoint(Point3d point) { if (m_points.Count == 0) return false; m_points[0] = point; return true; }
    public override bool SetEndPoint(Point3d point) { if (m_points.Count == 0) return false; m_points[m_points.Count - 1] = point; return true; }
  }

  public partial class NurbsCurve
  {
    public override bool SetStartPoint(Point3d point) { if (m_cv.Length == 0) return false; m_cv[0] = point; return true; }
    public override bool SetEndPoint(Point3d point) { if (m_cv.Length == 0) return false; m_cv[m_cv.Length - 1] = point; return true; }
  }

  public partial class ArcCurve
  {
    public override int Degree => 2;
  }

  public partial class PolyCurve
  {
    public override int Degree => m_segments.Count == 0 ? 0 : m_segments.Max(s => s.Degree);
  }

  public partial class Mesh
  {
    public MeshNgonList Ngons => new MeshNgonList();
  }

  public partial class MeshNgonList
  {
    public int Count => 0;
  }

  public partial struct Vector3d
  {
    public static Vector3d Multiply(double t, Vector3d vector) => t * vector;
  }

  public partial class BrepLoop : GeometryBase
  {
  }
}
