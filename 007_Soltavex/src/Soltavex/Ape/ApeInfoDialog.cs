/*
 * Modal message box for the licensing flow: it shows the caller's message in the sub-header label,
 * and its single OK button closes it; the other dialogs open it after closing themselves.
 */
using System.Linq;
using Eto.Forms;
using Eto.Drawing;
using System.Runtime.InteropServices;
using Soltavex.Ape.UI;

using Rhino.UI;

namespace Soltavex.Ape
{
    [System.Runtime.InteropServices.Guid("1EE6EE9E-AD86-4467-BF06-A60E6316A7C8")]
    public class ApeInfoDialog : ApeLicensingDialogBase
    {
        ApeEtoDialogLabel labelSubHeader { get; set; } = new ApeEtoDialogLabel("Please Choose a Licensing Option", bold: true, textAlignment: TextAlignment.Center);
        ApeEtoDialogButton buttonOK { get; set; } = new ApeEtoDialogButton(PromptMessages.OK);

        /// <summary>
        /// The passed message always replaces the label's default heading text.
        /// </summary>
        public ApeInfoDialog(string message)
        {
            (labelSubHeader.Children.ToList()[0] as Label).Text = message;
            buttonOK.Children.ToList()[0].MouseDown += OKClick;

            var tableLayout = new TableLayout();

            tableLayout.Rows.Add(CommonComponents.apeLogoModals);
            tableLayout.Rows.Add(null);
            tableLayout.Rows.Add(labelSubHeader);
            tableLayout.Rows.Add(null);
            tableLayout.Rows.Add(buttonOK);
            tableLayout.Rows.Add(null);
            Content = tableLayout;

        }

        /// <summary>
        /// Closing here leaves Result at the Cancel value set by the base class.
        /// </summary>
        private void OKClick(object sender, MouseEventArgs e)
        {
            Close();
        }
    }
}
