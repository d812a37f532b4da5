/*
 * Lets the user choose how an accepted creator key is administered, using a radio list keyed by
 * keySoltavex and keyCloudZoo. ApeEnterLicenseKey opens it. Changing the selection only echoes the
 * chosen key to the Rhino command line. Next either closes and opens an info dialog asking the
 * user to add the key to the CloudZoo, or simply closes for the Soltavex choice. Go Back reopens
 * ApeLicenseMode.
 */
using Eto.Forms;
using Eto.Drawing;
using Soltavex.Ape.UI;
using Soltavex.Ape.CommonUtils;
using Rhino.UI;
using Rhino;
using Soltavex.Ape.Core;
using System;
using System.Linq;

namespace Soltavex.Ape
{
    [System.Runtime.InteropServices.Guid("A1B56E44-90F2-4882-BEC7-37EF8C2097D7")]
    public class ApeLicenseAdministration : ApeLicensingDialogBase
    {
        /// <summary>
        /// These keys are what SelectedKey is compared against; the visible item texts differ from
        /// them.
        /// </summary>
        string keySoltavex = "Soltavex";
        string keyCloudZoo = "CloudZoo";
        ApeEtoDialogLabel labelSubHeader { get; set; } = new ApeEtoDialogLabel("Please Choose how you want to administer your License", bold: true, textAlignment: TextAlignment.Center);
        ApeEtoDialogButton buttonNext { get; set; } = new ApeEtoDialogButton("Next");
        ApeEtoDialogButton buttonBack { get; set; } = new ApeEtoDialogButton("Go Back");
        RadioButtonList radioButtonList = new RadioButtonList();

        public ApeLicenseAdministration()
        {
            buttonNext.Children.ToList()[0].MouseDown += NextClicked;
            buttonBack.Children.ToList()[0].MouseDown += GoBack;

            //Create a collection of ListItems for populating the list control
            var items = new ListItemCollection
            {
                new ListItem { Key = keySoltavex, Text = "Soltavex Licensing (Recommended)" },
                new ListItem { Key = keyCloudZoo, Text = "McNeel CloudZoo (Some Restrictions Apply)" }
            };

            //Create the list control and provide it with our collection of items
            radioButtonList = new RadioButtonList();
            // The items are added before the default selection below, so the SelectedKey
            // assignment has a matching item.
            radioButtonList.Items.AddRange(items);
            radioButtonList.Orientation = Orientation.Vertical;
            // Soltavex licensing is preselected, so Next without any change takes the plain close
            // path.
            radioButtonList.SelectedKey = keySoltavex;
            // The handler is attached after the default is set, so the preselection does not
            // trigger the console echo.
            radioButtonList.SelectedKeyChanged += OptionChanged;
            // A width of -1 lets Eto size the list automatically.
            radioButtonList.Width = -1;
            radioButtonList.Padding = new Padding(8, 2, 8, 2);

            var tableLayoutButtonRow = new TableLayout(2, 1);

            tableLayoutButtonRow.Add(buttonBack, 0, 0);
            tableLayoutButtonRow.Add(buttonNext, 1, 0);

            tableLayoutButtonRow.SetColumnScale(0, true);
            tableLayoutButtonRow.SetColumnScale(1, true);
            tableLayoutButtonRow.SetRowScale(0);

            var tableLayout = new TableLayout();

            tableLayout.Rows.Add(CommonComponents.apeLogoModals);
            tableLayout.Rows.Add(null);
            tableLayout.Rows.Add(labelSubHeader);
            tableLayout.Rows.Add(null);
            tableLayout.Rows.Add(radioButtonList);
            tableLayout.Rows.Add(null);
            tableLayout.Rows.Add(tableLayoutButtonRow);
            Content = tableLayout;
        }

        /// <summary>
        /// Has no effect beyond writing the selected key to the command line; NextClicked reads the
        /// selection directly.
        /// </summary>
        private void OptionChanged(object sender, EventArgs e)
        {
            if (radioButtonList.SelectedKey == keySoltavex) RhinoApp.WriteLine(keySoltavex);
            else if (radioButtonList.SelectedKey == keyCloudZoo) RhinoApp.WriteLine(keyCloudZoo);
        }

        private void NextClicked(object sender, MouseEventArgs e)
        {
            // Only the CloudZoo key leads to the follow-up info dialog; any other selection,
            // including none, takes the plain close branch.
            if (radioButtonList.SelectedKey == keyCloudZoo)
            {
                Close();
                // The two sentences are joined with a newline, so the label shows them on separate
                // lines.
                ApeInfoDialog apeInfoDialog = new ApeInfoDialog("Your License Key will be administered through the McNeel CloudZoo." + "\n" + "Please Add the License key to the CloudZoo");
                apeInfoDialog.ShowModal(RhinoEtoApp.MainWindow);
            }
            else
            {
                Close();
            }
        }

        /// <summary>
        /// Reopens the license mode choice as a new ApeLicenseMode instance after closing this
        /// dialog.
        /// </summary>
        private void GoBack(object sender, MouseEventArgs e)
        {
            Close();
            ApeLicenseMode apeLicenseMode = new ApeLicenseMode();
            apeLicenseMode.ShowModal(RhinoEtoApp.MainWindow);
        }

    }
}
