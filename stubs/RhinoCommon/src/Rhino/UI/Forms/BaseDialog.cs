// Stand-in for the Rhino.UI.Forms dialog base that a plug-in dialog with OK and Cancel builds on: a Dialog<bool>
// whose Content is shown above an OK button (the default button, closing with true) and a Cancel button (the
// abort button; the dialog's own code decides what it does).
using Eto.Drawing;
using Eto.Forms;

namespace Rhino.UI.Forms
{
  public partial class BaseDialog : Dialog<bool>
  {
    readonly Panel m_content = new Panel();

    public BaseDialog()
    {
      DefaultButton = new Button { Text = "OK" };
      DefaultButton.Click += (sender, e) => Close(true);
      AbortButton = new Button { Text = "Cancel" };
      base.Content = new TableLayout
      {
        Padding = new Padding(5),
        Spacing = new Size(5, 5),
        Rows = { new TableRow(m_content) { ScaleHeight = true }, new TableRow(new TableLayout(new TableRow(null, DefaultButton, AbortButton))) },
      };
    }

    /// <summary>The dialog's own controls, shown above its buttons.</summary>
    public new Control Content { get => m_content.Content; set => m_content.Content = value; }
  }
}
