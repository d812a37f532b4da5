// Stand-in for RhinoCommon's Brep.CreateBooleanDifference over lists of breps: as the two-brep form in
// ProfileTools.Ape.cs, a kernel's work done plainly (the faces of all breps together, the cutters' turned inward).
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
  public partial class Brep
  {
    public static Brep[] CreateBooleanDifference(IEnumerable<Brep> firstBrep, IEnumerable<Brep> secondBrep, double tolerance)
    {
      var cutters = secondBrep.Where(b => b != null).Select(b => { var c = b.DuplicateBrep(); c.Flip(); return c; });
      return JoinBreps(firstBrep.Concat(cutters), tolerance);
    }
  }
}
