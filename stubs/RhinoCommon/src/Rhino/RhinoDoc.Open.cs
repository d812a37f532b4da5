// Stand-in for Rhino opening the document it starts with (read from its template): the open events around it.
namespace Rhino
{
  public partial class RhinoDoc
  {
    /// <summary>
    /// Raises BeginOpenDocument and EndOpenDocument (not a merge) for a new document, as Rhino does when it opens
    /// its start document; handlers of plug-ins loaded earlier in the process then leave the document before it.
    /// </summary>
    internal static void RaiseOpenDocument(RhinoDoc doc)
    {
      BeginOpenDocument?.Invoke(null, new DocumentOpenEventArgs(doc, null, false, false));
      EndOpenDocument?.Invoke(null, new DocumentOpenEventArgs(doc, null, false, false));
    }
  }
}
