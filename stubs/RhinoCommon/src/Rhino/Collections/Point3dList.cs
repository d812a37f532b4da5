// Stand-in for RhinoCommon's Rhino.Collections point lists: plain lists of points.
using System.Collections.Generic;
using Rhino.Geometry;

namespace Rhino.Collections
{
  public partial class RhinoList<T> : List<T>
  {
    /// <summary>
    /// Derives from List&lt;T&gt; in this stub, unlike RhinoCommon, whose RhinoList&lt;T&gt; is its
    /// own IList&lt;T&gt; class.
    /// </summary>
    public RhinoList() { }
    public RhinoList(int initialCapacity) : base(initialCapacity) { }
    public RhinoList(IEnumerable<T> collection) : base(collection) { }
    public T First => Count > 0 ? this[0] : default(T);
    public T Last => Count > 0 ? this[Count - 1] : default(T);
  }

  public partial class Point3dList : RhinoList<Point3d>
  {
    public Point3dList() { }
    public Point3dList(int initialCapacity) : base(initialCapacity) { }
    public Point3dList(IEnumerable<Point3d> collection) : base(collection) { }
    public BoundingBox BoundingBox => new BoundingBox(this);
    public void Transform(Transform xform) { for (int i = 0; i < Count; i++) this[i] = xform * this[i]; }
  }
}
