// Stand-in for RhinoCommon's Rhino.DocObjects.GripObject: an editing point of an object whose grips are on. It is
// no document object of its own (the owner's grips hold it); it moves from its original location, and the
// owner takes the moved positions through ObjectTable.GripUpdate.
using System;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
  public partial class GripObject : RhinoObject
  {
    Point3d m_original = Point3d.Origin;
    Point3d m_current = Point3d.Origin;
    protected GripObject() { Id = Guid.NewGuid(); Geometry = new Geometry.Point(Point3d.Origin); }
    internal Custom.CustomObjectGrips OwnerGrips { get; set; }
    public override ObjectType ObjectType => ObjectType.Grip;
    /// <summary>The object whose grip this is.</summary>
    public RhinoObject OwnerObject => OwnerGrips?.OwnerObject;
    /// <summary>Position of the grip in its owner's list.</summary>
    public int Index { get; internal set; } = -1;
    public Point3d OriginalLocation { get => m_original; protected set { m_original = value; m_current = value; Sync(); } }
    public Point3d CurrentLocation
    {
      get => m_current;
      set { m_current = value; Sync(); if (Moved && OwnerGrips != null) OwnerGrips.NewLocation = true; }
    }
    /// <summary>True when the grip is away from its original location.</summary>
    public bool Moved => m_current != m_original;
    /// <summary>Transformation applied to the original location.</summary>
    public void Move(Transform xform) => CurrentLocation = xform * m_original;
    /// <summary>The current location becomes the original one (after the owner took the grip's move).</summary>
    internal void Accept() { m_original = m_current; Sync(); }
    internal void SetOriginal(Point3d location) => OriginalLocation = location;
    void Sync() => Geometry = new Geometry.Point(m_current);
  }
}
