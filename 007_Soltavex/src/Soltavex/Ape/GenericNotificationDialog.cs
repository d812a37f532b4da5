/*
 * Shows a small message dialog in one of two forms. The two-argument constructor shows the message
 * with a single OK button that closes the dialog. It is owned by Rhino's main window when the
 * plug-in is loaded and is Topmost otherwise. The three-argument constructor adds a button that
 * opens the Rhino accounts link, plus a close button, and is always Topmost. Its Closed handler
 * switches the plug-in to Trial mode and refreshes the user license every time the dialog closes.
 */
using System;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using Soltavex.Ape.UI;

namespace Soltavex.Ape
{
    [System.Runtime.InteropServices.Guid("D303F33C-A6DC-4544-97EC-354984D37970")]
    public class GenericNotificationDialog : Dialog<DialogResult>
    {
        public GenericNotificationDialog(string message, string titleString)
        {
            Resizable = true;
            Result = DialogResult.Cancel;
            Title = titleString;
            Icon = Icon.FromResource("Soltavex.Ape.Resources.220727_Ape_logo_notransparency-01.ico");
            WindowStyle = WindowStyle.Default;
            MinimumSize = new Size(260, 320);
            // Sets a 360-pixel width. The Height of -1 that follows switches height to automatic
            // sizing while keeping that width.
            Size = new Size(360,320);
            Height = -1;
            BackgroundColor = UIStyles.layout_Background;

            if (SoltavexApePlugIn.Instance.PluginLoaded)
                Owner = RhinoEtoApp.MainWindow;
            else
                Topmost = true;

            // Both constructors pass true, the opposite of the licensing dialogs, so messages here
            // use the helper's alternate font.
            bool fontMessageInArial = true;
            DynamicLayout _layout = new DynamicLayout();

            Label messageLong = UIGeneralAssemblyMethods.GetLabel(message, fontMessageInArial);
            Button continueButton = UIGeneralAssemblyMethods.GetButton(PromptMessages.etoPopUps_Ok, fontMessageInArial);
            continueButton.Click += Continue; //continue

            _layout = UIGeneralAssemblyMethods.GetGenericPopupLayout(messageLong, continueButton);

            Content = _layout;

        }

        /// <summary>
        /// Only closes, so Result remains Cancel.
        /// </summary>
        private void Continue(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Unlike the first constructor, this one never sets Owner. It relies on Topmost, set
        /// further down.
        /// </summary>
        public GenericNotificationDialog(string message, string titleString, string buttonMessage)
        {
            Resizable = true;
            Result = DialogResult.Cancel;
            Title = titleString;
            Icon = Icon.FromResource("Soltavex.Ape.Resources.220727_Ape_logo_notransparency-01.ico");
            WindowStyle = WindowStyle.Default;
            MinimumSize = new Size(260, 320);
            Size = new Size(360, 320);
            Height = -1;
            BackgroundColor = UIStyles.layout_Background;


            bool fontMessageInArial = true;
            DynamicLayout _layout = new DynamicLayout();

            Label messageLong = UIGeneralAssemblyMethods.GetLabel(message, fontMessageInArial);
            Button buttonFood4Rhino = UIGeneralAssemblyMethods.GetButton(buttonMessage, fontMessageInArial);
            buttonFood4Rhino.Click += (o, e) => 
            {
                // Opens the link with the system's default handler and leaves the dialog open.
                Eto.Forms.Application.Instance.Open(PromptMessages.etoLicensing_RhinoAccountsLink);
            };

            Button continueButton = UIGeneralAssemblyMethods.GetButton(PromptMessages.licen_Request_Buttton_Added, fontMessageInArial);
            continueButton.Click += (o, e) => { Close(); };
            // Stacks logo, message, link button and close button vertically with 60-pixel padding
            // on every side.
            _layout = UIGeneralAssemblyMethods.GetDynamicLayout(new System.Collections.Generic.List<Control>() { CommonComponents.apeLogoModals, messageLong, buttonFood4Rhino, continueButton }, new Padding(60), UIStyles.layout_Spacing);

            Content = _layout;

            Topmost = true;
            // Runs on every close, whether from the close button or the window frame. The mode is
            // set to Trial before UpdateUserLicense(true) is called.
            Closed += (o, e) =>
            {

                SoltavexApePlugIn.SetLicenseMode(LicenseMode.Trial, true);
                SoltavexApePlugIn.Instance.UpdateUserLicense(true);
                
            }; 

        }
    }
}
