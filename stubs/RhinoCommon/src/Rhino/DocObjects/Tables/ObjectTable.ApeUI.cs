// Stand-in for RhinoCommon's ObjectTable.AddPoints and the Replace overloads for an arc and for an object given by reference.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace Rhino.DocObjects.Tables
{
  public partial class ObjectTable
  {
    public Guid[] AddPoints(IEnumerable<Point3d> points) => points.Select(p => AddPoint(p)).ToArray();
    public bool Replace(Guid objectId, Arc arc) => Replace(objectId, new ArcCurve(arc));
    public bool Replace(ObjRef objref, RhinoObject newObject) => Replace(objref.ObjectId, newObject);
  }
}
