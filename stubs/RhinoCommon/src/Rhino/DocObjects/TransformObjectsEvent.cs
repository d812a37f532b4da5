// Stand-in for RhinoCommon's RhinoDoc.BeforeTransformObjects and its arguments. Rhino raises it
// from its transform commands; this host has none of those, so it is never raised.
using System;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
  public partial class RhinoTransformObjectsEventArgs : EventArgs
  {
    internal RhinoTransformObjectsEventArgs(Transform transform, RhinoObject[] objects, bool objectsWillBeCopied)
    {
      Transform = transform; Objects = objects ?? new RhinoObject[0]; ObjectsWillBeCopied = objectsWillBeCopied;
    }
    public Transform Transform { get; }
    public RhinoObject[] Objects { get; }
    public int ObjectCount => Objects.Length;
    public bool ObjectsWillBeCopied { get; }
  }
}

namespace Rhino
{
  public partial class RhinoDoc
  {
    public static event EventHandler<DocObjects.RhinoTransformObjectsEventArgs> BeforeTransformObjects;
  }
}
