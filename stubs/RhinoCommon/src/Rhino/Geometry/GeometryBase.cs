// Stand-in for RhinoCommon's Rhino.Geometry.GeometryBase and the small geometry enums: bounding boxes come
// from each type's own points (exact for straight/planar pieces, sampled for curved ones).
using System;
using System.Collections.Generic;
using Rhino.DocObjects;
using Rhino.Runtime;

namespace Rhino.Geometry
{
  public enum IsoStatus { None = 0, X = 1, Y = 2, West = 3, South = 4, East = 5, North = 6 }
  public enum CurveEnd { None = 0, Start = 1, End = 2, Both = 3 }
  public enum CurveExtensionStyle { Line = 0, Arc = 1, Smooth = 2 }
  public enum LoftType { Normal = 0, Loose = 1, Tight = 2, Straight = 3, Developable = 4, Uniform = 5 }
  public enum PointContainment { Unset, Inside, Outside, Coincident }
  public enum CurveOrientation { Undefined = 0, Clockwise = -1, CounterClockwise = 1 }
  public enum Continuity
  {
    None = 0, C0_continuous = 1, C1_continuous = 2, C2_continuous = 3, G1_continuous = 4, G2_continuous = 5,
    C0_locus_continuous = 6, C1_locus_continuous = 7, C2_locus_continuous = 8, G1_locus_continuous = 9, G2_locus_continuous = 10,
    Cinfinity_continuous = 11, Gsmooth_continuous = 12,
  }
  /// <summary>
  /// Only part of RhinoCommon's component kinds is listed here. The extrusion profile and point
  /// cloud kinds, among others, have no value in this stub.
  /// </summary>
  public enum ComponentIndexType
  {
    InvalidType = 0, BrepVertex = 1, BrepEdge = 2, BrepFace = 3, BrepTrim = 4, BrepLoop = 5, MeshVertex = 11,
    MeshTopologyVertex = 12, MeshTopologyEdge = 13, MeshFace = 14, PolycurveSegment = 31, NoType = 0x7FFFFFFF,
  }

  [Serializable]
  public partial struct ComponentIndex
  {
    public ComponentIndex(ComponentIndexType type, int index) { ComponentIndexType = type; Index = index; }
    public ComponentIndexType ComponentIndexType { get; }
    public int Index { get; }
    public static ComponentIndex Unset => new ComponentIndex(ComponentIndexType.InvalidType, -1);
  }

  [Serializable]
  public partial class GeometryBase : CommonObject
  {
    protected GeometryBase() { }

    public virtual ObjectType ObjectType => ObjectType.None;
    public virtual bool HasBrepForm => false;

    /// <summary>Points whose box is the object's box (exact vertices, or samples for curved parts).</summary>
    internal virtual IEnumerable<Point3d> BoundingPoints() { yield break; }
    internal virtual bool ApplyTransform(Transform xform) => false;

    public bool Transform(Transform xform)
    {
      if (!xform.IsValid || !ApplyTransform(xform)) return false;
      if (HasUserData) UserData.TransformAll(xform);
      return true;
    }
    public bool Translate(Vector3d translationVector) => Transform(Geometry.Transform.Translation(translationVector));
    public bool Translate(double x, double y, double z) => Transform(Geometry.Transform.Translation(x, y, z));
    public bool Rotate(double angleRadians, Vector3d rotationAxis, Point3d rotationCenter) => Transform(Geometry.Transform.Rotation(angleRadians, rotationAxis, rotationCenter));
    public bool Scale(double scaleFactor) => Transform(Geometry.Transform.Scale(Point3d.Origin, scaleFactor));

    public virtual GeometryBase Duplicate() => (GeometryBase)DuplicateCommon();

    /// <summary>
    /// The accurate flag is ignored, and the box always comes from BoundingPoints. For curved parts
    /// that box can be smaller than the true box. RhinoCommon makes a fast, possibly looser box
    /// when accurate is false.
    /// </summary>
    public BoundingBox GetBoundingBox(bool accurate) => new BoundingBox(BoundingPoints());
    public BoundingBox GetBoundingBox(Transform xform) => new BoundingBox(BoundingPoints(), xform);
    /// <summary>The box aligned to the plane, in plane coordinates.</summary>
    public BoundingBox GetBoundingBox(Plane plane) => plane.IsValid ? new BoundingBox(BoundingPoints(), plane.ToLocal()) : BoundingBox.Unset;
    /// <summary>The box aligned to the plane, in plane coordinates; worldBox is the same box in world coordinates.</summary>
    public BoundingBox GetBoundingBox(Plane plane, out Box worldBox)
    {
      var bbox = GetBoundingBox(plane);
      worldBox = bbox.IsValid ? new Box(plane, bbox) : Box.Unset;
      return bbox;
    }
    /// <summary>
    /// This gives Unset for every object, including Brep and mesh parts. RhinoCommon returns the
    /// part's real index for such parts.
    /// </summary>
    public ComponentIndex ComponentIndex() => Geometry.ComponentIndex.Unset;
  }

  [Serializable]
  public partial class Point : GeometryBase
  {
    public Point(Point3d location) { Location = location; }
    public Point3d Location { get; set; }
    public override ObjectType ObjectType => ObjectType.Point;
    public override bool IsValid => Location.IsValid;
    internal override IEnumerable<Point3d> BoundingPoints() { yield return Location; }
    internal override bool ApplyTransform(Transform xform) { Location = xform * Location; return true; }
  }

  [Serializable]
  public partial class PointCloud : GeometryBase
  {
    List<Point3d> m_points = new List<Point3d>();
    public PointCloud() { }
    public PointCloud(IEnumerable<Point3d> points) { m_points.AddRange(points); }
    public int Count => m_points.Count;
    public void Add(Point3d point) => m_points.Add(point);
    public void AddRange(IEnumerable<Point3d> points) => m_points.AddRange(points);
    public override ObjectType ObjectType => ObjectType.PointSet;
    internal override IEnumerable<Point3d> BoundingPoints() => m_points;
    internal override bool ApplyTransform(Transform xform) { for (int i = 0; i < m_points.Count; i++) m_points[i] = xform * m_points[i]; return true; }
    internal override void OnDuplicated() { m_points = new List<Point3d>(m_points); }
  }

  [Serializable]
  public partial class TextDot : GeometryBase
  {
    public TextDot(string text, Point3d location) { Text = text; Point = location; }
    public string Text { get; set; }
    public Point3d Point { get; set; }
    public string SecondaryText { get; set; }
    public int FontHeight { get; set; } = 14;
    public override ObjectType ObjectType => ObjectType.TextDot;
    internal override IEnumerable<Point3d> BoundingPoints() { yield return Point; }
    internal override bool ApplyTransform(Transform xform) { Point = xform * Point; return true; }
  }
}
