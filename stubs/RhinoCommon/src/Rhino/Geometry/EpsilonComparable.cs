// Stand-in for RhinoCommon's Rhino.IEpsilonComparable<T> and the value types that implement it: component-wise comparison within epsilon.
using System;

namespace Rhino
{
  public partial interface IEpsilonComparable<in T>
  {
    bool EpsilonEquals(T other, double epsilon);
  }
}

namespace Rhino.Geometry
{
  public partial struct Point3d : IEpsilonComparable<Point3d> { }
  public partial struct Vector3d : IEpsilonComparable<Vector3d> { }
  public partial struct Plane : IEpsilonComparable<Plane> { }
  public partial struct Interval
  {
    public bool EpsilonEquals(Interval other, double epsilon) => RhinoMath.EpsilonEquals(T0, other.T0, epsilon) && RhinoMath.EpsilonEquals(T1, other.T1, epsilon);
  }
  public partial struct Line : IEpsilonComparable<Line>
  {
    public bool EpsilonEquals(Line other, double epsilon) => m_from.EpsilonEquals(other.m_from, epsilon) && m_to.EpsilonEquals(other.m_to, epsilon);
  }
  public partial struct Box : IEpsilonComparable<Box>
  {
    public bool EpsilonEquals(Box other, double epsilon) => m_plane.EpsilonEquals(other.m_plane, epsilon) && m_dx.EpsilonEquals(other.m_dx, epsilon) && m_dy.EpsilonEquals(other.m_dy, epsilon) && m_dz.EpsilonEquals(other.m_dz, epsilon);
  }
  public partial struct Circle : IEpsilonComparable<Circle>
  {
    public bool EpsilonEquals(Circle other, double epsilon) => m_plane.EpsilonEquals(other.m_plane, epsilon) && RhinoMath.EpsilonEquals(m_radius, other.m_radius, epsilon);
  }
  public partial struct Arc : IEpsilonComparable<Arc>
  {
    public bool EpsilonEquals(Arc other, double epsilon) => m_plane.EpsilonEquals(other.m_plane, epsilon) && RhinoMath.EpsilonEquals(m_radius, other.m_radius, epsilon) && m_angle.EpsilonEquals(other.m_angle, epsilon);
  }
  public partial struct Rectangle3d : IEpsilonComparable<Rectangle3d>
  {
    public bool EpsilonEquals(Rectangle3d other, double epsilon) => m_plane.EpsilonEquals(other.m_plane, epsilon) && m_x.EpsilonEquals(other.m_x, epsilon) && m_y.EpsilonEquals(other.m_y, epsilon);
  }
}
