/*
 * Fixed-size prompt that offers to install a newer version of the plug-in. It derives directly
 * from Dialog rather than the licensing base, so it sets its own title, icon, size and background.
 * No stores a reminder flag and the next day's date in the plug-in settings. Yes starts the
 * package manager command suited to the running Rhino version. Both buttons close the dialog
 * without changing its Cancel result.
 */
using Eto.Forms;
using Soltavex.Ape.CommonUtils;
using Soltavex.Ape.UI;
using Rhino;
using System;

namespace Soltavex.Ape
{
    [System.Runtime.InteropServices.Guid("FB4A5B7A-BE02-4750-8EAD-C1D1EEAA7D8E")]
    public class UpdateNewDialog : Dialog<DialogResult>
    {
        public UpdateNewDialog()
        {
            // Unlike the licensing dialogs, this one is not resizable and uses a fixed 520 by 360
            // size.
            Resizable = false;
            Result = DialogResult.Cancel;
            Title = "Update Adaptive Parts Environment";
            Icon = Eto.Drawing.Icon.FromResource("Soltavex.Ape.Resources.220727_Ape_logo_notransparency-01.ico");
            WindowStyle = WindowStyle.Default;
            Width = 520;
            Height = 360;
            string message = "A newer version of Adaptive Parts Environment is available to install through the Package Manager." + "\n\n" + "Would you like to install it now?";
            Label labelUpdate = new Label { Text = message, Style = "ApeLabel", Font = UIStyles.contentFont };
            Button buttonNo = UIGeneralAssemblyMethods.GetButton("No", true);
            buttonNo.Click += ButtonNo_Click;
            Button buttonYes = UIGeneralAssemblyMethods.GetButton("Yes", true);
            buttonYes.Click += ButtonYes_Click;
            // Both buttons expand, so they share the row width around the splitter between them.
            StackLayout buttonRow = new StackLayout(new StackLayoutItem(buttonNo, false) { Expand = true }, (StackLayoutItem)CommonComponents.apeButtonSplitter, new StackLayoutItem(buttonYes, false) { Expand = true })
            {
                HorizontalContentAlignment = HorizontalAlignment.Center,
                Orientation = Orientation.Horizontal
            };
            DynamicLayout contentLayout = new DynamicLayout()
            { Padding = 30, Spacing = UIStyles.layout_Spacing };
            contentLayout.AddRow(CommonComponents.apeLogoModals);
            // The scaling spaces take up extra room above and below the message, keeping the
            // buttons at the bottom.
            contentLayout.AddSpace(true, true);
            contentLayout.AddRow(labelUpdate);
            contentLayout.AddSpace(true, true);
            contentLayout.AddRow(buttonRow);
            contentLayout.AddRow();

            Content = contentLayout;
            BackgroundColor = UIStyles.layout_Background;
        }

        void ButtonNo_Click(object sender, EventArgs e)
        {
            // DateTime.Today has no time part, so the stored reminder date is the start of the
            // next day.
            SoltavexApePlugIn.Instance.Settings.SetBool("RemindMeTommorow", true);
            SoltavexApePlugIn.Instance.Settings.SetDate("ReminderDate", DateTime.Today.AddDays(1));
            Close();
        }

        void ButtonYes_Click(object sender, EventArgs e)
        {
            // Major versions above 6 run _PackageManager; version 6 and lower run
            // _TestPackageManager. The true argument echoes the command to the command line.
            if (RhinoApp.Version.Major > 6) RhinoApp.RunScript("_PackageManager ", true);
            else RhinoApp.RunScript("_TestPackageManager ", true);

            Close();
        }
    }
}
