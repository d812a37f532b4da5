/*
 * Shows a fixed-size modal that tells the user how many days remain before the given version
 * expires. It offers either a reminder or a jump to Rhino's package manager. Both buttons end by
 * calling Close, which runs OnClosed. OnClosed writes the reminder flag and tomorrow's date to the
 * plug-in settings. As a result, every way of closing the dialog, including the Package Manager
 * button and the window's own close box, schedules the reminder. No path sets Result to anything
 * but Cancel.
 */
using System;
using Eto.Drawing;
using Eto.Forms;
using Rhino.PlugIns;
using Rhino.UI;
using Soltavex.Ape.UI;

// Dialog box that asks users to update Adaptive Parts Environment version.
// Clicking in "Remind Me Tomorrow" will open this dialog box again the next day.
namespace Soltavex.Ape
{
    [System.Runtime.InteropServices.Guid("C89C564E-FD12-4A23-88BF-7E7819B79A64")]
    public class ExpiredVersionRemainingDialog : Dialog<DialogResult>
    {
        public ExpiredVersionRemainingDialog(string version, int days)
        {
            Resizable = false;
            // No handler changes this, so callers always receive Cancel.
            Result = DialogResult.Cancel;
            Title = "Update Adaptive Parts Environment";
            Icon = Icon.FromResource("Soltavex.Ape.Resources.220727_Ape_logo_notransparency-01.ico");
            WindowStyle = WindowStyle.Default;
            Width = 520;
            Height = 360;

            // The arguments are concatenated unchanged. For example, version "1.2" with days 3
            // gives "Version 1.2 is about to expire in 3 days." A value of 0 or a negative count
            // is shown as is.
            string expiring = "Version " + version + " is about to expire in " + days + " days.\n\nPlease update Adaptive Parts Environment though the Package Manager.";
            Label expireMessage = new Label()
            {
                Text = expiring,
                Style = "ApeLabel",
                Font = UIStyles.contentFont
            };

            Button tryAgainButton = UIGeneralAssemblyMethods.GetButton("Remind Me Tomorrow", true);
            tryAgainButton.Click += ButtonTomorrow_Click;

            Button onwards = UIGeneralAssemblyMethods.GetButton("Open Package Manager", true);
            onwards.Click += ButtonPackMan_Click;

            // Both buttons expand to share the row equally, with the shared splitter control
            // between them.
            var compositBox = new StackLayout
            {
                HorizontalContentAlignment = HorizontalAlignment.Center,
                Orientation = Orientation.Horizontal,
                Items =
                {
                    new StackLayoutItem(tryAgainButton, expand: true),
                    CommonComponents.apeButtonSplitter,
                    new StackLayoutItem(onwards, expand: true),
                }
            };

            DynamicLayout layout = new DynamicLayout();
            layout.AddRow(CommonComponents.apeLogoModals);
            layout.AddSpace();
            layout.AddRow(expireMessage);
            layout.AddSpace();
            layout.AddRow(compositBox);
            // Adds a trailing empty row after the buttons, keeping the content grouped at the top.
            layout.AddRow(null);

            layout.Padding = 30;
            layout.Spacing = UIStyles.layout_Spacing;
            Content = layout;
            BackgroundColor = UIStyles.layout_Background;
        }

        private void ButtonTomorrow_Click(object sender, EventArgs e)
        {
            // Settings keys are matched by exact string, so any reader must use this spelling.
            SoltavexApePlugIn.Instance.Settings.SetBool("RemindMeTommorow", true);
            // Stores the day after today, with no time part. Called on any day D, it stores D+1 at
            // midnight.
            SoltavexApePlugIn.Instance.Settings.SetDate("ReminderDate", DateTime.Today.AddDays(1));

            Close();
        }

        protected override void OnClosed(EventArgs e)
        {
            // Repeats the writes from ButtonTomorrow_Click. Because both buttons call Close, this
            // runs after either one, and also when the window is closed directly.
            SoltavexApePlugIn.Instance.Settings.SetBool("RemindMeTommorow", true);
            SoltavexApePlugIn.Instance.Settings.SetDate("ReminderDate", DateTime.Today.AddDays(1));
            base.OnClosed(e);
        }


        private void ButtonPackMan_Click(object sender, EventArgs e)
        {
            // Rhino versions above 6 use the _PackageManager command, while Rhino 6 uses
            // _TestPackageManager. The trailing space ends the command, and the bool result of
            // RunScript is discarded.
            if (Rhino.RhinoApp.Version.Major > 6)
                _ = Rhino.RhinoApp.RunScript("_PackageManager ", true);
            else
                _ = Rhino.RhinoApp.RunScript("_TestPackageManager ", true);

            // Closing here triggers OnClosed, so opening the package manager also sets the
            // reminder for tomorrow.
            this.Close();
        }

    }
}
