// Stand-in for the open events Rhino raises when it opens a document's model (at start, the new model it reads from
// its default template): BeginOpenDocument, then EndOpenDocument, neither a merge nor a reference. The host program
// raises them for the document it opens, so what followed an earlier document starts over with this one.
namespace Rhino
{
  public partial class RhinoDoc
  {
    internal static void RaiseOpenDocument(RhinoDoc doc, string fileName)
    {
      var e = new DocumentOpenEventArgs(doc, fileName, false, false);
      RhinoApp.Raise(() => BeginOpenDocument?.Invoke(doc, e));
      RhinoApp.Raise(() => EndOpenDocument?.Invoke(doc, e));
    }
  }
}
