/*
 * Modal dialog that asks for an email address to receive updates on beta developments. Email
 * checking, coloring and the Submit guard work as in BETA_LicenseRegisterDialog. A valid address,
 * however, is registered with the server as the GENERAL reminder type and stored as UserEmail,
 * which VersionManager.IsAlreadyRegistered looks for. Skip has no day limit and instead counts
 * skips in the settings. Every path closes with the result still Cancel.
 */
using Eto.Drawing;
using Eto.Forms;
using System.Runtime.InteropServices;
using Rhino.UI;
using Soltavex.Ape.CommonUtils;
using System.Text.RegularExpressions;
using static Soltavex.Ape.UI.UIStyles;

namespace Soltavex.Ape.UI
{
    [Guid("6EB2CC29-2DA1-4EDD-B44A-E067A2BC9897")]
    public class BETA_RegistrationDialog : Dialog<DialogResult>
    {
        public string userEmail { get; set; }
        /// <summary>
        /// Same lowercase-only pattern as in BETA_LicenseRegisterDialog, with no IgnoreCase option,
        /// so capital letters make an address fail.
        /// </summary>
        private Regex checkEmail { get; } = new Regex(@"^[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?$");

        public BETA_RegistrationDialog()
        {
            #region component settings
            // Dialog settings
            this.Resizable = false;
            this.Result = DialogResult.Cancel;
            this.Title = "PlugIn Registration";
            Icon = Icon.FromResource("Soltavex.Ape.Resources.220727_Ape_logo_notransparency-01.ico");
            WindowStyle = WindowStyle.Default;
            this.Width = 520;
            this.Height = 360;

            var labelText = "Please enter email address to receive updates on Beta Developments.";
            // The label uses the ApeLabel style and contentFont, which comes from the static
            // import of UIStyles.
            var label_title = new Label
            {
                Text = labelText,
                Style = "ApeLabel",
                Font = contentFont
            };
            var textBox_email = new TextBox
            {
                Height = 22,
                PlaceholderText = "user@mail.example",
            };

            // Only recolors the box, black when its text matches, red otherwise, unchanged for
            // whitespace-only input; it never blocks typing.
            textBox_email.TextInput += (o, e) =>
            {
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

            var buttonSkip = UIGeneralAssemblyMethods.GetButton("Skip", true);
            buttonSkip.Click += ButtonSkip_Click;

            var buttonSubmit = UIGeneralAssemblyMethods.GetButton("Submit Email", true);
            buttonSubmit.Click += (object o, System.EventArgs e) =>
            {
                // A null or non-matching text only writes a message to the Rhino command line and
                // keeps the dialog open.
                if (textBox_email.Text != null)
                {
                    if (checkEmail.IsMatch(textBox_email.Text))
                    {
                        SoltavexServer.RegisterApeUser(textBox_email.Text, SoltavexApePlugIn.Instance.Id, (int)ReminderDialogsType.GENERAL);
                        SoltavexApePlugIn.Instance.Settings.SetString("UserEmail", textBox_email.Text);
                        // Closing here leaves Result as Cancel, so a caller cannot tell a submit
                        // from a skip by the result alone; the stored UserEmail shows the
                        // difference.
                        this.Close();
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
            layout.AddRow(label_title);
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

        private void ButtonSkip_Click(object sender, System.EventArgs e)
        {
            int skipCount;
            // SkipCount becomes 1 on the first skip and 2 on every later one, so it never goes
            // beyond 2; three skips still leave 2.
            if (SoltavexApePlugIn.Instance.Settings.TryGetInteger("SkipCount", out skipCount))
            {
                SoltavexApePlugIn.Instance.Settings.SetInteger("SkipCount", 2); 
            }
            else
            {
                SoltavexApePlugIn.Instance.Settings.SetInteger("SkipCount", 1);
            }
            this.Close();
        }
    }
}
