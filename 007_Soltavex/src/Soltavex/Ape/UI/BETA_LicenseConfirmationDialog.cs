/*
 * Modal dialog shown after a beta license email has been submitted. It displays the address
 * read-only and lets the user resend, change it, confirm the license was added to the CloudZoo, or
 * skip while days remain. Each button sets its own DialogResult before closing, so the caller
 * tells the choice apart by Result: Ignore for skip, Abort for resend, Retry for change and Ok for
 * the CloudZoo confirmation. Closing the window any other way leaves Cancel.
 */
using Eto.Drawing;
using Eto.Forms;
using Label = Eto.Forms.Label;
using System.Runtime.InteropServices;
using Rhino.UI;
using Soltavex.Ape.CommonUtils;
using System;

namespace Soltavex.Ape.UI
{
    [Guid("D6DF2C6A-F1C4-41CA-B20A-D47BBAF07063")]
    public class BETA_LicenseConfirmationDialog : Dialog<DialogResult>
    {
        public string userEmail { get; set; }
        public bool ClickedAddedToZoo { get; set; }
        private int daysRemaining { get; set; }
        public BETA_LicenseConfirmationDialog(int days, string email)
        {
            daysRemaining = days;

            #region component settings

            // Dialog Settings
            this.Resizable = false;
            this.Result = DialogResult.Cancel;
            this.Title = "Beta License Confirmation Dialog";
            Icon = Icon.FromResource("Soltavex.Ape.Resources.220727_Ape_logo_notransparency-01.ico");
            WindowStyle = WindowStyle.Default;
            this.Width = 520;
            this.Height = 360;

            var labelText = "License has been sent to:";

            var label_1 = new Label
            {
                Width = 160,
                Text = labelText
            };
            var textbox_email = new TextBox
            {
                Height = 22,
                Text = email,
            };
            // userEmail holds the constructor's address, and the resend and change handlers use it
            // rather than the disabled text box.
            userEmail = email;
            textbox_email.Enabled = false;

            // Empty label with the same width as label_1, so the two buttons line up under the
            // email box.
            var label_2 = new Label
            {
                Width = 160
            };

            // The caption shows the day count passed in, so 5 gives "Skip (5 days remaining)".
            var buttonSkip = UIGeneralAssemblyMethods.GetButton("Skip (" + days.ToString() + " days remaining)", true);
            buttonSkip.Click += ButtonSkip_Click;

            var buttonSend = UIGeneralAssemblyMethods.GetButton("Send Again", true);
            buttonSend.Click += ButtonSendAgain_Click;
            buttonSend.Height = 24;

            var buttonChangeEmail = UIGeneralAssemblyMethods.GetButton("Change Email", true);
            buttonChangeEmail.Click += this.OnLicenseChangeClicked;
            buttonChangeEmail.Height = 24;

            var buttonAddedToZoo = UIGeneralAssemblyMethods.GetButton("I have added the license to the CloudZoo", true);
            buttonAddedToZoo.Click += this.OnLicenseAlreadyAddedToCloudZooClicked;

            // Skipping is blocked at zero or fewer days, both here and again in ButtonSkip_Click.
            if (daysRemaining < 1)
                buttonSkip.Enabled = false;

            #endregion

            // The label and the read-only address share one row, with the text box expanding to
            // fill the width.
            var emailLayout = new StackLayout(
                label_1,
                new StackLayoutItem(textbox_email, false) { Expand = true }
            )
            {
                HorizontalContentAlignment = HorizontalAlignment.Center,
                Orientation = Orientation.Horizontal
            };

            var changeLayout = new StackLayout(
                label_2,
                new StackLayoutItem(buttonChangeEmail, false) { Expand = true },
                CommonComponents.apeButtonSplitterSmall,
                new StackLayoutItem(buttonSend, false) { Expand = true }
            )
            {
                HorizontalContentAlignment = HorizontalAlignment.Center,
                Orientation = Orientation.Horizontal
            };

            var layout = new DynamicLayout { };
            layout.AddRow(CommonComponents.apeLogoModals);
            layout.AddSpace(true, true);
            layout.AddRow(emailLayout);
            layout.AddSpace(true, true);
            layout.AddRow(changeLayout);
            layout.AddSpace(true, true);
            layout.AddRow(null);
            layout.AddSpace(true, true);
            layout.AddRow(buttonAddedToZoo);
            layout.AddSpace(true, true);
            layout.AddRow(buttonSkip);
            layout.AddRow(null);
            layout.Padding = 30;
            layout.Spacing = UI.UIStyles.layout_Spacing;

            this.Content = layout;
            this.BackgroundColor = UI.UIStyles.layout_Background;
        }

        private void ButtonSkip_Click(object sender, EventArgs e)
        {
            if (daysRemaining > 0)
            {
                this.Result = DialogResult.Ignore;
                this.Close();
            }
        }

        private void ButtonSendAgain_Click(object sender, EventArgs e)
        {
            // Re-submits the stored address to the server as a beta registration.
            SoltavexServer.RegisterApeUser(userEmail, SoltavexApePlugIn.Instance.Id, (int)ReminderDialogsType.BETA);
            this.Result = DialogResult.Abort;
            this.Close();
        }

        private void OnLicenseChangeClicked(object sender, EventArgs e)
        {
            this.Result = DialogResult.Retry;
            this.Close();
            // This dialog's result is already Retry when the register dialog opens modally;
            // submitting there opens a new confirmation dialog for the new address.
            new BETA_LicenseRegisterDialog(daysRemaining, userEmail).ShowModal(RhinoEtoApp.MainWindow);
        }

        private void OnLicenseAlreadyAddedToCloudZooClicked(object sender, EventArgs e)
        {
            // AddedToZoo is written to the plugin settings so the state lasts beyond this dialog,
            // and it is also exposed on ClickedAddedToZoo for the caller.
            SoltavexApePlugIn.Instance.Settings.SetBool("AddedToZoo", true);
            this.ClickedAddedToZoo = true;
            this.Result = DialogResult.Ok;
            this.Close();
        }
    }
}
