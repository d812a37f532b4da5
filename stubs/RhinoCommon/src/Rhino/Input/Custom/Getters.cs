// Stand-in for RhinoCommon's Rhino.Input.Custom GetPoint, GetObject, GetNumber, GetInteger, GetString and
// GetOption, reading typed answers (see GetBaseClass.cs). Dynamic drawing is headless: once a point is
// picked, MouseMove and DynamicDraw are raised once with it, so preview code runs as it would on screen.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.Input.Custom
{
  public partial class GetPointDrawEventArgs : DrawEventArgs
  {
    internal GetPointDrawEventArgs(GetPoint source, Point3d point, RhinoDoc doc) : base(doc, doc?.Views.ActiveView.ActiveViewport) { Source = source; CurrentPoint = point; }
    public GetPoint Source { get; }
    public Point3d CurrentPoint { get; }
  }
  public partial class GetPointMouseEventArgs : EventArgs
  {
    internal GetPointMouseEventArgs(GetPoint source, Point3d point, RhinoDoc doc) { Source = source; Point = point; Viewport = doc?.Views.ActiveView.ActiveViewport; }
    public GetPoint Source { get; }
    public Point3d Point { get; }
    public RhinoViewport Viewport { get; }
  }

  public partial class GetPoint : GetBaseClass
  {
    Point3d m_default = Point3d.Unset;
    Line? m_lineConstraint; Plane? m_planeConstraint;
    public GetPoint() { }
    public event EventHandler<GetPointDrawEventArgs> DynamicDraw;
    public event EventHandler<GetPointMouseEventArgs> MouseMove;
    /// <summary>
    /// Declared but never raised in this stub, while RhinoCommon raises it each time the views
    /// redraw during the get.
    /// </summary>
    public event EventHandler<GetPointDrawEventArgs> PostDrawObjects;
    protected virtual void OnDynamicDraw(GetPointDrawEventArgs e) => DynamicDraw?.Invoke(this, e);
    protected virtual void OnMouseMove(GetPointMouseEventArgs e) => MouseMove?.Invoke(this, e);
    /// <summary>
    /// An empty body in this stub, so the base point has no effect; RhinoCommon uses it for ortho
    /// snapping and for showing the distance.
    /// </summary>
    public void SetBasePoint(Point3d basePoint, bool showDistanceInStatusBar) { }
    public void SetDefaultPoint(Point3d point) { m_default = point; }
    public void ClearDefault() { m_default = Point3d.Unset; }
    /// <summary>
    /// This method and PermitTabMode are empty in this stub, so object snaps and Tab direction
    /// locking change nothing; in RhinoCommon they turn those features on or off.
    /// </summary>
    public void PermitObjectSnap(bool permit) { }
    public void PermitTabMode(bool permit) { }
    public bool Constrain(Line line) { m_lineConstraint = line; m_planeConstraint = null; return line.IsValid; }
    /// <summary>
    /// allowElevator is ignored in this stub; RhinoCommon uses it to let elevator mode move points
    /// off the plane.
    /// </summary>
    public bool Constrain(Plane plane, bool allowElevator) { m_planeConstraint = plane; m_lineConstraint = null; return plane.IsValid; }
    public bool Constrain(Point3d from, Point3d to) => Constrain(new Line(from, to));
    Point3d ApplyConstraint(Point3d p)
    {
      if (m_lineConstraint.HasValue) return m_lineConstraint.Value.ClosestPoint(p, false);
      if (m_planeConstraint.HasValue) return m_planeConstraint.Value.ClosestPoint(p);
      return p;
    }
    public GetResult Get() => Get(false);
    public GetResult Get(bool onMouseUp) => Get(onMouseUp, false);
    /// <summary>
    /// onMouseUp and get2DPoint are ignored in this stub; RhinoCommon uses them to take the point
    /// when the mouse button is released and to return a 2D screen point as GetResult.Point2d.
    /// </summary>
    public GetResult Get(bool onMouseUp, bool get2DPoint)
    {
      var rc = ReadAnswer(
        line => Point3d.TryParse(line, out var p) ? SetPoint(ApplyConstraint(p)) : (GetResult?)null,
        () => m_default.IsValid ? SetPoint(m_default) : (GetResult?)null,
        m_default.IsValid ? m_default.ToString() : null);
      if (rc == GetResult.Point)
      {
        var doc = RhinoDoc.ActiveDoc;
        OnMouseMove(new GetPointMouseEventArgs(this, m_point, doc));
        OnDynamicDraw(new GetPointDrawEventArgs(this, m_point, doc));
      }
      return rc;
    }
    GetResult SetPoint(Point3d p) { m_point = p; return GetResult.Point; }
  }

  public delegate bool GetObjectGeometryFilter(RhinoObject rhObject, GeometryBase geometry, ComponentIndex componentIndex);

  public partial class GetObject : GetBaseClass
  {
    readonly List<ObjRef> m_objects = new List<ObjRef>();
    GetObjectGeometryFilter m_filter;
    bool m_preselect = true;
    public GetObject() { }
    public ObjectType GeometryFilter { get; set; } = ObjectType.AnyObject;
    /// <summary>
    /// This property is set but never read in this stub, so it filters nothing; RhinoCommon limits
    /// picks by these attributes.
    /// </summary>
    public GeometryAttributeFilter GeometryAttributeFilter { get; set; }
    public bool SubObjectSelect { get; set; } = true;
    public bool GroupSelect { get; set; }
    public bool DeselectAllBeforePostSelect { get; set; } = true;
    public bool ReferenceObjectSelect { get; set; } = true;
    public bool ObjectsWerePreselected { get; private set; }
    public void EnablePreSelect(bool enable, bool ignoreUnacceptablePreselectedObjects) { m_preselect = enable; }
    public void DisablePreSelect() { m_preselect = false; }
    public void SetCustomGeometryFilter(GetObjectGeometryFilter filter) { m_filter = filter; }
    public virtual bool CustomGeometryFilter(RhinoObject rhObject, GeometryBase geometry, ComponentIndex componentIndex) => m_filter == null || m_filter(rhObject, geometry, componentIndex);
    public int ObjectCount => m_objects.Count;
    public ObjRef Object(int index) => m_objects[index];
    public ObjRef[] Objects() => m_objects.ToArray();

    /// <summary>Whether the object may be picked: its type is in GeometryFilter and the custom filter accepts it.</summary>
    public bool PassesFilter(RhinoObject o)
    {
      var t = o.ObjectType;
      var f = GeometryFilter;
      bool typeOk = (t & f) != 0 || (t == ObjectType.Extrusion && (f & (ObjectType.Surface | ObjectType.Brep)) != 0);
      // A surface picked where faces may be picked is tested as its brep's face, as in Rhino.
      if (typeOk && SubObjectSelect && (f & ObjectType.Surface) != 0 && (f & ObjectType.Brep) == 0 && o.Geometry is Brep b && b.Faces.Count == 1)
        return CustomGeometryFilter(o, b.Faces[0], new ComponentIndex(ComponentIndexType.BrepFace, 0));
      return typeOk && CustomGeometryFilter(o, o.Geometry, ComponentIndex.Unset);
    }
    public GetResult Get() => GetMultiple(1, 1);
    /// <summary>maximumNumber 0 means no limit.</summary>
    public GetResult GetMultiple(int minimumNumber, int maximumNumber)
    {
      m_objects.Clear(); ObjectsWerePreselected = false;
      var doc = RhinoDoc.ActiveDoc;
      int min = Math.Max(1, minimumNumber);
      if (m_preselect && doc != null)
      {
        var pre = doc.Objects.GetSelectedObjects(false, false).Where(PassesFilter).ToList();
        if (pre.Count >= min && (maximumNumber <= 0 || pre.Count <= maximumNumber))
        {
          m_objects.AddRange(pre.Select(o => new ObjRef(o)));
          ObjectsWerePreselected = true;
          return m_result = GetResult.Object;
        }
      }
      return ReadAnswer(line =>
      {
        var picked = Pick(doc, line);
        if (picked == null) return null;
        if (GroupSelect) picked = picked.SelectMany(o => o.GetGroupList() == null ? new[] { o } : o.GetGroupList().SelectMany(g => doc.Objects.FindByGroup(g))).Where(PassesFilter).Distinct().ToList();
        if (picked.Count < min) { RhinoApp.WriteLine($"Select at least {min} object(s)."); return null; }
        if (maximumNumber > 0 && picked.Count > maximumNumber) picked = picked.Take(maximumNumber).ToList();
        if (DeselectAllBeforePostSelect) doc.Objects.UnselectAll();
        foreach (var o in picked) { if (o is GripObject) o.m_selected = true; else doc.Objects.SetSelected(o, true, true, true); m_objects.Add(new ObjRef(o)); Rhino.Commands.Command.PostPicked.Add(o.Id); }
        return GetResult.Object;
      });
    }
    /// <summary>"all", or object ids separated by spaces or commas; null when the line names no acceptable object.</summary>
    List<RhinoObject> Pick(RhinoDoc doc, string line)
    {
      if (doc == null) return null;
      if (line.Equals("all", StringComparison.OrdinalIgnoreCase))
      {
        var all = doc.Objects.Where(o => o.IsSelectable() && PassesFilter(o)).ToList();
        return all.Count > 0 ? all : null;
      }
      var result = new List<RhinoObject>();
      foreach (var part in line.Split(new[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
      {
        if (!Guid.TryParse(part, out var id)) return null;
        var o = doc.Objects.FindId(id) ?? doc.Objects.FindGrip(id);
        if (o == null || !o.IsSelectable() || !PassesFilter(o)) { RhinoApp.WriteLine("Object cannot be selected: " + part); continue; }
        if (!result.Contains(o)) result.Add(o);
      }
      return result.Count > 0 ? result : null;
    }
  }

  /// <summary>
  /// Only None is defined in this stub; RhinoCommon's enum also has flags such as those for closed
  /// and open curves.
  /// </summary>
  public enum GeometryAttributeFilter { None = 0 }

  public partial class GetNumber : GetBaseClass
  {
    double? m_lower, m_upper, m_default; bool m_strictLower, m_strictUpper;
    public GetNumber() { }
    public void SetLowerLimit(double lowerLimit, bool strictlyGreaterThan) { m_lower = lowerLimit; m_strictLower = strictlyGreaterThan; }
    public void SetUpperLimit(double upperLimit, bool strictlyLessThan) { m_upper = upperLimit; m_strictUpper = strictlyLessThan; }
    public void SetDefaultNumber(double defaultNumber) { m_default = defaultNumber; }
    public void ClearDefault() { m_default = null; }
    internal bool InRange(double n)
    {
      if (m_lower.HasValue && (m_strictLower ? n <= m_lower : n < m_lower)) { RhinoApp.WriteLine($"Number must be {(m_strictLower ? "greater than" : "at least")} {m_lower}."); return false; }
      if (m_upper.HasValue && (m_strictUpper ? n >= m_upper : n > m_upper)) { RhinoApp.WriteLine($"Number must be {(m_strictUpper ? "less than" : "at most")} {m_upper}."); return false; }
      return true;
    }
    public GetResult Get()
      => ReadAnswer(line => TryParseNumber(line, out var n) && InRange(n) ? SetNumber(n) : (GetResult?)null,
                    () => m_default.HasValue ? SetNumber(m_default.Value) : (GetResult?)null,
                    m_default?.ToString(System.Globalization.CultureInfo.InvariantCulture));
    GetResult SetNumber(double n) { m_number = n; return GetResult.Number; }
  }

  public partial class GetInteger : GetBaseClass
  {
    int? m_lower, m_upper, m_default; bool m_strictLower, m_strictUpper;
    public GetInteger() { }
    public void SetLowerLimit(int lowerLimit, bool strictlyGreaterThan) { m_lower = lowerLimit; m_strictLower = strictlyGreaterThan; }
    public void SetUpperLimit(int upperLimit, bool strictlyLessThan) { m_upper = upperLimit; m_strictUpper = strictlyLessThan; }
    public void SetDefaultInteger(int defaultValue) { m_default = defaultValue; }
    public new int Number() => (int)m_number;
    bool InRange(int n)
    {
      if (m_lower.HasValue && (m_strictLower ? n <= m_lower : n < m_lower)) { RhinoApp.WriteLine($"Number must be at least {m_lower}."); return false; }
      if (m_upper.HasValue && (m_strictUpper ? n >= m_upper : n > m_upper)) { RhinoApp.WriteLine($"Number must be at most {m_upper}."); return false; }
      return true;
    }
    public GetResult Get()
      => ReadAnswer(line => int.TryParse(line, out var n) && InRange(n) ? SetNumber(n) : (GetResult?)null,
                    () => m_default.HasValue ? SetNumber(m_default.Value) : (GetResult?)null, m_default?.ToString());
    GetResult SetNumber(int n) { m_number = n; return GetResult.Number; }
  }

  public partial class GetString : GetBaseClass
  {
    string m_default;
    public GetString() { }
    public void SetDefaultString(string defaultValue) { m_default = defaultValue; }
    public void ClearDefault() { m_default = null; }
    public GetResult Get()
      => ReadAnswer(line => SetString(line), () => m_default != null ? SetString(m_default) : (GetResult?)null, m_default);
    /// <summary>
    /// Behaves exactly like Get in this stub; in RhinoCommon, Get ends the string at a space, while
    /// GetLiteralString keeps spaces.
    /// </summary>
    public GetResult GetLiteralString() => Get();
    GetResult SetString(string s) { m_string = s; return GetResult.String; }
  }

  public partial class GetOption : GetBaseClass
  {
    public GetOption() { }
    public GetResult Get() => ReadAnswer(line => null);
  }
}
