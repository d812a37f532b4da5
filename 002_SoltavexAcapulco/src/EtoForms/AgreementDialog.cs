/*
 * Shows a modal license agreement built from HTML text, with one checkbox that must be ticked
 * before the agree button works and another for update checks and usage statistics. The
 * constructor loads the text, builds the layout and only then wires the event handlers, because
 * the handlers need the controls that CreateLayout creates. Toggling the statistics box writes
 * both the CheckForUpdates and DataCollection plug-in settings at once. Agreeing writes them again
 * from the box and closes with Success, while disagreeing or closing the window leaves Cancel as
 * the result.
 */
using Eto.Drawing;
using Eto.Forms;
using Soltavex.Acapulco.Helpers;
using Rhino.Commands;
using System;
using System.ComponentModel;
using static Rhino.UI.EtoExtensions;
using Button = Eto.Forms.Button;
using Icon = Eto.Drawing.Icon;

namespace Soltavex.Acapulco.EtoForms
{
    [System.Runtime.InteropServices.Guid("6B0898FA-6722-46A5-9C0C-9AA31EB84041")]
    public class AgreementDialog : Dialog<Result>
    {
        private Button agreeButton;
        /// <summary>
        /// Set once in the constructor and loaded into rtfWebView by CreateLayout.
        /// </summary>
        public readonly string txt;
        private Button disAgreeButton;
        private ImageView imageLogo;
        private Label updatesInfo;
        private CheckBox DataUsageBox;
        private CheckBox AcceptLicenseBox;
        private readonly WebView rtfWebView = new WebView();
        /// <summary>
        /// Never assigned in this class, so it keeps the bool default false and the statistics box
        /// starts unchecked.
        /// </summary>
        private bool notifyDataPref;

        public AgreementDialog(string version, string date)
        {
            // Must be set before CreateLayout runs, since CreateLayout loads this text into the
            // web view.
            txt = LicenseTextChanges.ReadAndChangeHTMLText(date, version);
            Resizable = false;
            // Closing the window without a button is no agreement.
            Result = Result.Cancel;
            Title = "License Agreement and Privacy Settings";
            Size = new Size(700, 600);
            Icon = Icon.FromResource("Soltavex.Acapulco.Resources.Acapulco_Logo_240x53_transparent.png");
            // CreateLayout must come first: InitializeComponents subscribes to the buttons and
            // checkboxes that CreateLayout creates, and would dereference null fields if called
            // earlier.
            Content = CreateLayout();
            InitializeComponents();
        }

        private TableLayout CreateLayout()
        {
            rtfWebView.LoadHtml(txt);

            // Starts disabled; EnableOrDisableAgreeButton turns it on only while AcceptLicenseBox
            // is checked.
            agreeButton = new Button { Text = "I agree", Width = 90, Height = 25, Enabled = false, Font = new Font(FontFamilies.Sans, 8, FontStyle.Bold)};
            disAgreeButton = new Button { Text = "I disagree", Width = 90, Height = 25, Font = new Font(FontFamilies.Sans, 8, FontStyle.Bold) };
            imageLogo = new ImageView { Size = new Size(50, 50), Image = Bitmap.FromResource("Soltavex.Acapulco.Resources.Acapulco_Logo_240x53_transparent.png") };

            DataUsageBox = new CheckBox { Text = "Enable automatic Update Checks and User Statistics", Checked = notifyDataPref, Font = new Font(FontFamilies.Sans, 10, FontStyle.Bold) };
            AcceptLicenseBox = new CheckBox { Text = "Accept license agreement", Font = new Font(FontFamilies.Sans, 10, FontStyle.Bold) };
            updatesInfo = new Label { Text = "      Allow Acapulco to periodically check for updates and send pseudonymized usage statistics.", Font = new Font(FontFamilies.Sans, 8, FontStyle.None) };


            // Three sections stacked top to bottom: logo and web view, then the two checkboxes
            // with their note, then the button bar, with empty rows adding blank rows between
            // them.
            return new TableLayout
            { 
                Padding = new Padding(10),
                Spacing = new Size(5, 10),
                Rows =
                {
                    new TableRow(
                        new TableCell(
                        new TableLayout{
                                Padding = new Padding(0),
                                Spacing = new Size(5, 10),
                                Rows =
                                {
                                    new TableRow(),
                                    new TableRow(new TableCell(imageLogo)),
                                    new TableRow(), //do not delete!!!
                                    new TableRow(new TableCell(rtfWebView)){ScaleHeight = true }
                                }
                                }, true) )
                                {
                                    // Only this section scales in height, so extra height goes to
                                    // the web view and not to the checkboxes or buttons.
                                    ScaleHeight = true
                                },

                    new TableRow(),
                    
                    new TableRow(new TableLayout{
                                Padding = new Padding(0),
                                Spacing = new Size(5, 10),
                                Rows =
                                {
                                    new TableRow(),
                                    new TableRow(new TableCell(DataUsageBox)),
                                    new TableRow(new TableCell(updatesInfo)),
                                    new TableRow(),
                                    new TableRow(new TableCell(AcceptLicenseBox)),
                                    new TableRow(), //do not delete!!!
                                    new TableRow(), //do not delete!!!
                                    new TableRow(), //do not delete!!!

                                }
                    }),
                    
                    
                    
                    new TableRow(new TableLayout
                               {
                                   Padding = new Padding(0),
                                   Rows =
                                   {
                                       new TableRow( new TableCell(disAgreeButton), null,  new TableCell(agreeButton)) { ScaleHeight = false }
                                   }
                               }),
                    
                    new TableRow(), //do not delete!!!
                    
                }
            };
        }

        private void InitializeComponents()
        {
            // The initial Checked values were set before these subscriptions, so creating the
            // dialog writes no settings; only user changes do.
            DataUsageBox.CheckedChanged += EnableOrDisableDataUsage;
            AcceptLicenseBox.CheckedChanged += EnableOrDisableAgreeButton;
            // Disagree writes nothing itself, but any earlier toggle of DataUsageBox has already
            // been stored by its handler.
            agreeButton.Click += (sender, e) => { CloseAndSave(sender, e); };
            disAgreeButton.Click += (sender, e) => { Close(Result.Cancel); };
        }

        /// <summary>
        /// Writes both keys as soon as the box changes, so the choice is stored even if the dialog
        /// then closes with Cancel. Checked is a nullable bool, and comparing it with true treats
        /// null as unchecked.
        /// </summary>
        private void EnableOrDisableDataUsage(object sender, EventArgs e)
        {
            if (DataUsageBox.Checked == true)
            {
                AcapulcoPlugIn.Instance.Settings.SetBool("CheckForUpdates", true);
                AcapulcoPlugIn.Instance.Settings.SetBool("DataCollection", true);
            }
            else
            {
                AcapulcoPlugIn.Instance.Settings.SetBool("DataCollection", false);
                AcapulcoPlugIn.Instance.Settings.SetBool("CheckForUpdates", false);
            }
        }
        /// <summary>
        /// A null Checked value counts as not accepted, leaving the button disabled.
        /// </summary>
        private void EnableOrDisableAgreeButton(object sender, EventArgs e)
        {
            if (AcceptLicenseBox.Checked == true)
            {
                agreeButton.Enabled = true;
            }
            else
            {
                agreeButton.Enabled = false;
            }
        }
        /// <summary>
        /// The casts need Checked to hold a value, which it does because the box was created with a
        /// bool and is not three-state.
        /// </summary>
        private void CloseAndSave(object sender, EventArgs e)
        {
            AcapulcoPlugIn.Instance.Settings.SetBool("CheckForUpdates", (bool)DataUsageBox.Checked);
            AcapulcoPlugIn.Instance.Settings.SetBool("DataCollection", (bool)DataUsageBox.Checked);
            Close(Result.Success);
        }
    }
}
