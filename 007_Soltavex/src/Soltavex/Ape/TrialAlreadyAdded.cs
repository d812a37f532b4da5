/*
 * Shows a confirmation dialog with a caller-supplied title, message and button text, as
 * RequestLicense does after sending a trial request. The first button opens the accounts link and
 * leaves the dialog open; the second only closes it. Whenever the dialog closes, by that button or
 * by the window itself, the Closed handler switches the plugin to trial mode.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using Soltavex.Ape.CommonUtils;
using Soltavex.Ape.UI;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Soltavex.Ape
{
    [Guid("B0BE09AB-D1D6-4D41-9A74-43B7CD9DC95D")]
    public class TrialAlreadyAdded : Dialog<DialogResult>
    {
        public TrialAlreadyAdded(string message, string titleString, string buttonMessage)
        {
            Resizable = true;
            Result = DialogResult.Cancel;
            Title = titleString;

            // Tab icon for the Eto dialoge 
            Icon = Icon.FromResource("Soltavex.Ape.Resources.220727_Ape_logo_notransparency-01.ico");

            WindowStyle = WindowStyle.Default;

            //// Set size of the dialog
            MinimumSize = new Size(260, 320);
            Size = new Size(360, 320);
            Height = -1; // auto height

            //Dialog background
            BackgroundColor = UIStyles.layout_Background;

            bool buttonStyle = true;

            Label lbl = UIGeneralAssemblyMethods.GetLabel(message, buttonStyle);
            Button Addbutton = UIGeneralAssemblyMethods.GetButton(buttonMessage, buttonStyle);
            // Opening the link leaves the dialog up, so the user can still press the close button
            // afterwards.
            Addbutton.Click += (object o, EventArgs e) =>
            {
                Application.Instance.Open(PromptMessages.etoLicensing_RhinoAccountsLink);
            };

            Button closeButton = UIGeneralAssemblyMethods.GetButton(PromptMessages.licen_Request_Buttton_Added, buttonStyle);
            closeButton.Click += (object o, EventArgs e) =>
            {
                Close();
            };

            DynamicLayout mainLayout = UIGeneralAssemblyMethods.GetDynamicLayout(new List<Control> { CommonComponents.apeLogoModals, lbl, Addbutton, closeButton }, 60, UIStyles.layout_Spacing);
            
            Content = mainLayout;

            Topmost = true;

            // Closed fires on every way of closing, so trial mode is set even when the user simply
            // dismisses the window.
            Closed += (object o, EventArgs e) =>
            {
                SoltavexApePlugIn.SetLicenseMode(LicenseMode.Trial, true);
            };
        }
    }
}
