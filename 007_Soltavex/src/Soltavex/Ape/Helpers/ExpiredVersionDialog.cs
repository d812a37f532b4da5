/*
 * Shows a fixed-size modal dialog saying the given version is outdated and must be updated through
 * the Rhino Package Manager. It offers two buttons. "Not Now" closes the dialog and leaves the
 * result at Cancel. "Open Package Manager" runs the package manager command that suits the running
 * Rhino version, then closes the dialog with an Ok result.
 */
using Eto.Drawing;
using Eto.Forms;
using Soltavex.Ape.UI;
using Rhino;
using Rhino.UI;
using System;
using System.Runtime.InteropServices;

namespace Soltavex.Ape.Helpers
{
    [Guid("08FBB0EC-4857-49C7-AAF5-A3D9C7038685")]
    public class ExpiredVersionDialog : Dialog<DialogResult>
    {
        public ExpiredVersionDialog(string version)
        {
            Resizable = false;
            // The result starts as Cancel, so closing with "Not Now" or the window's close box
            // reports Cancel; only the package manager button changes it to Ok.
            Result = DialogResult.Cancel;
            Title = "Expired Version";
            Icon = Icon.FromResource("Soltavex.Ape.Resources.220727_Ape_logo_notransparency-01.ico");
            WindowStyle = WindowStyle.Default;
            Width = 520;
            Height = 360;
            string message = "Version " + version + " is outdated and no longer supported." +
                "\n\n" +
                "There is a new version available." +
                "\n\n" +
                "Please update Adaptive Parts Environment through the Package Manager.";

            Label label = new Label { Text = message, Style = "ApeLabel", Font = UIStyles.contentFont };

            Button buttonSkip = UIGeneralAssemblyMethods.GetButton("Not Now", true);
            buttonSkip.Click += ButtonSkip_Click;
            Button buttonPackMan = UIGeneralAssemblyMethods.GetButton("Open Package Manager", true);
            buttonPackMan.Click += ButtonPackMan_Click;
            // Both buttons are stack items with expand set to true, so they share the row width,
            // with the common splitter control between them.
            StackLayout bottomButtonStack = new StackLayout(new StackLayoutItem(buttonSkip, true), CommonComponents.apeButtonSplitter, new StackLayoutItem(buttonPackMan, true));
            bottomButtonStack.HorizontalContentAlignment = HorizontalAlignment.Center;
            bottomButtonStack.Orientation = Orientation.Horizontal;

            DynamicLayout layout = new DynamicLayout();
            layout.AddRow(CommonComponents.apeLogoModals);
            layout.AddSpace(true, true);
            layout.AddRow(label);
            layout.AddSpace(true, true);
            layout.AddRow(bottomButtonStack);
            // The trailing null row adds an empty row after the buttons.
            layout.AddRow(null);
            layout.Padding = new Padding(30);
            layout.Spacing = UIStyles.layout_Spacing;
            Content = layout;
            BackgroundColor = UIStyles.layout_Background;
        }

        private void ButtonPackMan_Click(object sender, EventArgs e)
        {
            // Major versions 7 and up run _PackageManager; version 6 and earlier run
            // _TestPackageManager. The second argument echoes the script to the command line.
            if (RhinoApp.Version.Major > 6)
            {
                RhinoApp.RunScript("_PackageManager ", true);
            }
            else
            {
                RhinoApp.RunScript("_TestPackageManager ", true);
            }
            // The result is set before Close, so the dialog reports Ok once it has closed.
            Result = DialogResult.Ok;
            Close();
        }

        private void ButtonSkip_Click(object sender, EventArgs e)
        {
            // Leaves the result at the Cancel value set in the constructor.
            Close();
        }
    }
}
