// Stand-in for RhinoCommon's custom grips and points (Rhino.DocObjects.Custom): CustomGripObject, CustomObjectGrips
// and its grips-enabler registry, GripsDrawEventArgs (grips are never drawn here), CustomPointObject. An object's
// grips are a list of grip objects kept by the owner; a moved grip raises NewLocation, and ObjectTable.GripUpdate
// asks NewGeometry for the owner's new geometry.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Display;
using Rhino.Geometry;

namespace Rhino.DocObjects.Custom
{
  /// <summary>Called to turn on the custom grips of an object.</summary>
  public delegate void TurnOnGripsEventHandler(RhinoObject rhObj);

  public partial class CustomGripObject : GripObject
  {
    public CustomGripObject() { }
    public new Point3d OriginalLocation { get => base.OriginalLocation; set => SetOriginal(value); }
  }

  public partial class CustomObjectGrips
  {
    static readonly List<KeyValuePair<Type, TurnOnGripsEventHandler>> s_enablers = new List<KeyValuePair<Type, TurnOnGripsEventHandler>>();
    readonly List<GripObject> m_grips = new List<GripObject>();
    protected CustomObjectGrips() { }

    /// <summary>
    /// Registers the code that turns on grips of the given class; when an object's grips are turned on,
    /// each registered enabler is offered the object (as Rhino does for objects whose custom grips it restores).
    /// </summary>
    public static void RegisterGripsEnabler(TurnOnGripsEventHandler enabler, Type customGripsType)
    {
      if (enabler == null || customGripsType == null) return;
      s_enablers.RemoveAll(p => p.Key == customGripsType);
      s_enablers.Add(new KeyValuePair<Type, TurnOnGripsEventHandler>(customGripsType, enabler));
    }
    internal static void OfferEnablers(RhinoObject rhinoObject)
    {
      foreach (var p in s_enablers.ToList())
      {
        if (rhinoObject.m_grips != null) return;
        p.Value(rhinoObject);
      }
    }

    public RhinoObject OwnerObject { get; internal set; }
    internal IEnumerable<GripObject> Grips => m_grips;
    /// <summary>True when a grip was moved since the grips were made or last reset.</summary>
    public bool NewLocation { get; set; }

    /// <summary>Adds a grip (once) at the end of the list; its Index is its place there.</summary>
    protected void AddGrip(CustomGripObject grip)
    {
      if (grip == null || m_grips.Contains(grip)) return;
      grip.Index = m_grips.Count;
      grip.OwnerGrips = this;
      m_grips.Add(grip);
    }
    internal void AddStandardGrip(GripObject grip) { grip.Index = m_grips.Count; grip.OwnerGrips = this; m_grips.Add(grip); }

    /// <summary>Called when the grips are reset: the moved positions are taken as the new originals.</summary>
    protected virtual void OnReset() { }
    /// <summary>The owner's geometry made from the grips' current locations; null keeps the owner as it is.</summary>
    protected virtual GeometryBase NewGeometry() => null;
    protected virtual void OnDraw(GripsDrawEventArgs args) { }

    internal GeometryBase RaiseNewGeometry() => NewGeometry();
    internal void Reset()
    {
      foreach (var g in m_grips) g.Accept();
      NewLocation = false;
      OnReset();
    }
  }

  /// <summary>The standard grips of a plain object: a point's location, a curve's control points.</summary>
  internal sealed partial class StandardObjectGrips : CustomObjectGrips
  {
    sealed class StandardGrip : GripObject { }

    internal StandardObjectGrips(RhinoObject owner)
    {
      OwnerObject = owner;
      foreach (var p in Points(owner.Geometry))
      {
        var g = new StandardGrip();
        g.SetOriginal(p);
        AddStandardGrip(g);
      }
    }
    static IEnumerable<Point3d> Points(GeometryBase geometry)
    {
      switch (geometry)
      {
        case Geometry.Point p: return new[] { p.Location };
        case PolylineCurve pl: return Enumerable.Range(0, pl.PointCount).Select(pl.Point);
        case Curve c: return c.ToNurbsCurve()?.ControlPoints ?? new Point3d[0];
        default: return new Point3d[0];
      }
    }
    protected override GeometryBase NewGeometry()
    {
      var pts = Grips.Select(g => g.CurrentLocation).ToArray();
      switch (OwnerObject.Geometry)
      {
        case Geometry.Point _: return new Geometry.Point(pts[0]);
        case PolylineCurve _: return new PolylineCurve(pts);
        case Curve c:
          var n = c.ToNurbsCurve();
          for (int i = 0; i < pts.Length; i++) n.SetControlPoint(i, pts[i]);
          return n;
        default: return null;
      }
    }
  }

  public partial class GripsDrawEventArgs : DrawEventArgs
  {
    internal GripsDrawEventArgs(RhinoDoc doc, RhinoViewport viewport) : base(doc, viewport) { }
  }

  public partial class CustomPointObject : PointObject
  {
    public CustomPointObject() { }
    public CustomPointObject(Geometry.Point point) { Geometry = point; }
  }
}
