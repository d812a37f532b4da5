// Stand-in for RhinoCommon's Rhino.UI.Controls.LabelSeparator: a label followed by a horizontal line.
using Eto.Forms;

namespace Rhino.UI.Controls
{
  public partial class LabelSeparator : Panel
  {
    readonly Label m_label = new Label();
    public LabelSeparator() { Content = m_label; }
    public string Text { get => m_label.Text; set => m_label.Text = value; }
  }
}
