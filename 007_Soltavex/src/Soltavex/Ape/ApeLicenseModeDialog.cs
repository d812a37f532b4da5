using Eto.Forms;
using Eto.Drawing;
using System;
using System.Linq;
using Soltavex.Ape.UI;
using System.Runtime.InteropServices;
using Rhino.UI;

namespace Soltavex.Ape
{

    /// <summary>
    /// First dialog the user sees when attempting to use the plugin without a license key.
    /// The user can chose between entering a key, requesting a free trial, or running the plugin in free mode
    /// </summary>
    [Guid("2201BB25-DD1A-4F1E-85E9-641BE938A363")]
    public class ApeLicenseMode : ApeLicensingDialogBase
    {

        ApeEtoDialogLabel labelSubHeader { get; set; } = new ApeEtoDialogLabel("Please Choose a Licensing Option", true, Eto.Forms.TextAlignment.Center);

        ApeEtoDialogButton buttonEnterKey { get; set; } = new ApeEtoDialogButton("Enter License Key");
        ApeEtoDialogButton buttonRequestTrial { get; set; } = new ApeEtoDialogButton("Request Trial License");
        ApeEtoDialogButton buttonRunFreeMode { get; set; } = new ApeEtoDialogButton("Run in Free Mode");

        public ApeLicenseMode()
        {

            // The handlers go on the first child control rather than the button itself, so a click
            // must land on that child to trigger them.
            buttonEnterKey.Children.ToList()[0].MouseDown += ShowKeyRegistration;
            buttonRequestTrial.Children.ToList()[0].MouseDown += ShowRequestTrialDialog;
            buttonRunFreeMode.Children.ToList()[0].MouseDown += RunFreeMode;

            TableLayout primaryLayout = new TableLayout();
            primaryLayout.Rows.Add(CommonComponents.apeLogoModals);
            // Null rows in an Eto TableLayout take up spare height, spacing the logo, header and
            // buttons apart.
            primaryLayout.Rows.Add(null);
            primaryLayout.Rows.Add(labelSubHeader);
            primaryLayout.Rows.Add(null);
            primaryLayout.Rows.Add(buttonEnterKey);
            primaryLayout.Rows.Add(buttonRequestTrial);
            primaryLayout.Rows.Add(buttonRunFreeMode);

            primaryLayout.Rows.Add(null);
            Content = primaryLayout;
        }

        /// <summary>
        /// Shows licensing dialog
        /// </summary>
        /// <param name="sender">nullable sender parameter</param>
        /// <param name="e">mouse event arguments</param>
        void ShowKeyRegistration(object sender, MouseEventArgs e)
        {
            // Each option closes this dialog before opening the next, so the two are never shown
            // together and the next one is modal over the Rhino main window.
            this.Close();
            // A null argument is passed here; what the key dialog does with it is decided by that
            // dialog.
            ApeEnterLicenseKey x = new ApeEnterLicenseKey(null);
            x.ShowModal(RhinoEtoApp.MainWindow);
        }

        /// <summary>
        /// Shows trial request dialog
        /// </summary>
        /// <param name="sender">nullable sender parameter</param>
        /// <param name="e">mouse event arguments</param>
        void ShowRequestTrialDialog(object sender, MouseEventArgs e)
        {
            this.Close();
            ApeRequestTrial x = new ApeRequestTrial();
            x.ShowModal(RhinoEtoApp.MainWindow);
        }

        /// <summary>
        /// Sets license mode as free mode
        /// </summary>
        /// <param name="sender">nullable sender parameter</param>
        /// <param name="e">mouse event arguments</param>
        void RunFreeMode(object sender, MouseEventArgs e)
        {
            // Free mode is set before closing, so the mode is already in place when whatever
            // follows this dialog runs.
            SoltavexApePlugIn.SetLicenseMode(LicenseMode.NoLicense, true);
            this.Close();

        }


    }
}
