/*
 * Shows a modal notice that the plug-in version will expire in a given number of days. Its two
 * buttons write reminder settings to the plug-in's settings and close the dialog with a bool
 * result. The layout is built first so the button fields exist before InitializeComponents
 * attaches their click handlers. The result is true only on the package-manager path, and only
 * when the plug-in version then differs from the version the dialog was shown for.
 */
using System;
using System.Runtime.InteropServices;
using Eto.Forms;
using Eto.Drawing;
using Rhino.UI;
using Rhino;
using Serilog;

namespace Soltavex.Acapulco.EtoForms
{
    [Guid("6DBC813B-45DD-4BC3-BE39-66D4112B59A8")]
    public class UpdateVersionDialog : Dialog<bool>
    {
        private string versionTxt;
        private string expirationDaysTxt;
        private Button remindMeButton;
        private Button openPackageManagerButton;

        public UpdateVersionDialog(string version, int expirationDays)
        {
            versionTxt = version;
            expirationDaysTxt = expirationDays.ToString();
            Resizable = true;
            Size = new Size(500, 240);
            Title = "Please update soon";

            // Must run before InitializeComponents, because that method subscribes to the buttons
            // created here.
            Content = CreateLayout();

            InitializeComponents();
        }

        private TableLayout CreateLayout()
        {
            // The two buttons are assigned to their fields inline, inside the row initializer.
            var buttonLayout = new TableLayout()
            {
                Spacing = new Size(10, 2),
                Rows =
                {
                    new TableRow(new TableCell[] { remindMeButton = new Button { Text = "Remind me tomorrow", Height = 30, Width = 180 }, openPackageManagerButton = new Button { Text = "Open Package Manager", Height = 30, Width = 180 } }),
                },
            };

            var layout = new TableLayout()
            {
                Padding = new Padding(10, 10, 10, 2),
                Spacing = new Size(5, 10),
                Rows =
                {
                    new TableRow(null, new TableCell(new ImageView() {  Size= new Size(50,50), Image = Bitmap.FromResource("Soltavex.Acapulco.Resources.Acapulco_Logo_240x53_transparent.png") }), null)
                    , new TableRow(null, new TableCell(new Label { Text = $"Acapulco Version: {versionTxt} \nis going to expire in {expirationDaysTxt} days.\n\nPlease update through the package manager.", TextAlignment = TextAlignment.Center, Wrap = WrapMode.Word }), null)
                    , new TableRow()
                    , new TableRow(null, new TableCell(buttonLayout), null)
                    , new TableRow()
                },
            };

            return layout;
        }

        void InitializeComponents()
        {
            remindMeButton.Click += RemindMeButtonClick; ;
            openPackageManagerButton.Click += OpenPackageManagerButtonClick;
        }

        void RemindMeButtonClick(object sender, EventArgs e)
        {
            // Stores a flag and tomorrow's date under these setting keys, then closes with false.
            AcapulcoPlugIn.Instance.Settings.SetBool("RemindMeTommorow", true);
            AcapulcoPlugIn.Instance.Settings.SetDate("ReminderDate", DateTime.Today.AddDays(1));
            Close(false);
        }

        void OpenPackageManagerButtonClick(object sender, EventArgs e)
        {
            // Rhino 7 and later run the _PackageManager command; earlier versions run
            // _TestPackageManager.
            if (RhinoApp.Version.Major > 6)
            {
                RhinoApp.RunScript("_PackageManager ", true);
            }
            else
            {
                RhinoApp.RunScript("_TestPackageManager ", true);
            }
            Log.Information("Starting the package manager to update...");

            // Close window if they didnt update or if they used the package manager to update.
            if (AcapulcoPlugIn.Instance.Version == versionTxt)
            {
                // An unchanged version string means no update took effect, so the result is false.
                Close(false);

                Log.Information("Update ignored");
            }
            else
            {
                Close(true);

                Log.Information("Version is updated");
            }

            // Runs on both branches and clears any pending tomorrow reminder.
            AcapulcoPlugIn.Instance.Settings.SetBool("RemindMeTommorow", false);
        }
    }
}
