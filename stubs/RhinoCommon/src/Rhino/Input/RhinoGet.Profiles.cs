// Stand-in for RhinoCommon's RhinoGet.GetOneObject with a custom geometry filter: one object picked by typed id
// among those the filter accepts.
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input.Custom;

namespace Rhino.Input
{
  public static partial class RhinoGet
  {
    public static Result GetOneObject(string prompt, bool acceptNothing, GetObjectGeometryFilter filter, out ObjRef objref)
    {
      var go = new GetObject();
      go.SetCommandPrompt(prompt);
      go.AcceptNothing(acceptNothing);
      go.SetCustomGeometryFilter(filter);
      var r = go.Get();
      objref = r == GetResult.Object ? go.Object(0) : null;
      return r == GetResult.Object ? Result.Success : r == GetResult.Nothing ? Result.Nothing : Result.Cancel;
    }
  }
}
