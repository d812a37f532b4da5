// Stand-in for RhinoCommon's Rhino.UI.EtoExtensions.ShowSemiModal: the dialog is shown as a modal one, since the
// text platform reads the command line and the dialog's controls from the same typed lines.
using Eto.Forms;

namespace Rhino.UI
{
  public static partial class EtoExtensions
  {
    public static T ShowSemiModal<T>(this Dialog<T> dialog, RhinoDoc doc, Window parent) => dialog.ShowModal(parent);
  }
}
