/*
 * Modal dialog that collects an email address for a free beta license. Typing recolors the box by
 * whether its text matches the email pattern. Submit acts only on a match: it registers the
 * address with the server, records it as BetaEmail, clears AddedToZoo, closes, and opens
 * BETA_LicenseConfirmationDialog with the same day count. Skip closes with Ignore while days
 * remain; the other paths leave Cancel as the result.
 */
using Eto.Drawing;
using Eto.Forms;
using System.Runtime.InteropServices;
using Rhino.UI;
using Soltavex.Ape.CommonUtils;
using System;
using System.Text.RegularExpressions;

namespace Soltavex.Ape.UI
{
    [Guid("1F692D39-C327-4744-AC60-E10C2FEFB558")]
    public class BETA_LicenseRegisterDialog : Dialog<DialogResult>
    {
        public const string EMAIL_KEY = "License_email";
        public const string UPDATESWANTED_KEY = "UpdatesWanted";
        public string userEmail { get; set; }
        public bool ClickedAddedToZoo { get; set; }
        private int daysRemaining { get; set; }
        private Regex checkEmail { get; } = new Regex(@"^[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?$");

        public BETA_LicenseRegisterDialog(int days, string email)
        {
            daysRemaining = days;

            #region component settings

            // Dialog settings
            this.Resizable = false;
            this.Result = DialogResult.Cancel;
            this.Title = "Beta License";
            Icon = Icon.FromResource("Soltavex.Ape.Resources.220727_Ape_logo_notransparency-01.ico");
            WindowStyle = WindowStyle.Default;
            this.Width = 520;
            this.Height = 360;

            var labelText = "Please enter email address to receive a free Beta License.";
            var textBox_email = new TextBox
            {
                Height = 22,
                PlaceholderText = "user@mail.example",
            };

            textBox_email.TextInput += (o, e) =>
            {
                // Whitespace-only typed input leaves the color unchanged; otherwise the text turns
                // black on a match and red on a mismatch.
                if (e.Text.Length > 0)
                {
                    if (e.Text.Trim().Length != 0)
                    {
                        if (checkEmail.IsMatch(textBox_email.Text))
                            textBox_email.TextColor = Color.FromArgb(0, 0, 0, 255);
                        else
                            textBox_email.TextColor = Color.FromArgb(255, 0, 0, 255);
                    }
                }
            };

            // The caption shows the day count passed in, so 3 gives "Skip (3 days remaining)".
            var buttonSkip = UIGeneralAssemblyMethods.GetButton("Skip (" + days.ToString() + " days remaining)", true);
            buttonSkip.Click += ButtonSkip_Click;

            // A count of zero or less disables skip, and ButtonSkip_Click checks the count again.
            if (daysRemaining < 1)
                buttonSkip.Enabled = false;
            
            var buttonSubmit = UIGeneralAssemblyMethods.GetButton("Submit Email",true);
            buttonSubmit.Click += (object o, EventArgs e) => 
            {
                // A failed check writes a message to the Rhino command line and leaves the dialog
                // open, so the user can correct the address.
                if (textBox_email.Text != null)
                {
                    if (checkEmail.IsMatch(textBox_email.Text))
                    {
                        SoltavexServer.RegisterApeUser(textBox_email.Text, SoltavexApePlugIn.Instance.Id, (int)ReminderDialogsType.BETA);
                        // BetaEmail is the key VersionManager.IsRegisteredForBeta reads, and
                        // AddedToZoo is reset to false until the confirmation dialog's CloudZoo
                        // button sets it again.
                        SoltavexApePlugIn.Instance.Settings.SetString("BetaEmail", textBox_email.Text);
                        SoltavexApePlugIn.Instance.Settings.SetBool("AddedToZoo", false);
                        // This dialog closes with its result still Cancel, and the confirmation
                        // dialog then runs modally inside this click handler.
                        this.Close();
                        var dialog2 = new BETA_LicenseConfirmationDialog(daysRemaining, textBox_email.Text);
                        dialog2.ShowModal(RhinoEtoApp.MainWindow);
                    }
                    else
                        Rhino.RhinoApp.WriteLine("Please enter valid email address.");
                }
                else
                    Rhino.RhinoApp.WriteLine("Please enter valid email address.");
            };

            #endregion

            var layout = new DynamicLayout { };
            layout.AddRow(CommonComponents.apeLogoModals);
            layout.AddSpace(true, true);
            layout.AddRow(labelText);
            layout.AddSpace(true, true);
            layout.AddRow(textBox_email);
            layout.AddSpace(true, true);
            layout.AddRow(new StackLayout(
                new StackLayoutItem(buttonSkip, false) { Expand = true },
                CommonComponents.apeButtonSplitter,
                new StackLayoutItem(buttonSubmit, false) { Expand = true }
            )
            {
                HorizontalContentAlignment = HorizontalAlignment.Center,
                Orientation = Orientation.Horizontal
            });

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
    }
}
