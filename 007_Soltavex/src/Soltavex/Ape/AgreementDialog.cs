/*
 * Shows a modal licence agreement window that returns Success only after the user ticks the
 * acceptance box and presses Agree. The constructor builds the layout through
 * CreateAgreementLayout, which creates the buttons and check boxes, and only then calls
 * InitializeComponents to wire their events. The data-usage check box writes the
 * ChecksAndStatistics plug-in setting on each toggle. Agree writes that setting again, closes this
 * dialog and then opens a RunningMode dialog modally.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Eto.Forms;
using Rhino;
using Serilog;
using Eto.Drawing;
using Rhino.Commands;
using Rhino.UI;
using Soltavex.Ape.UI;

namespace Soltavex.Ape
{
    /// <summary>
    /// Dialog returning a Rhino command Result. It defaults to Cancel, so closing without pressing
    /// Agree reports Cancel.
    /// </summary>
    public class AgreementDialog : Eto.Forms.Dialog<Result>
    {
        #region Private Member Variables

        private WebView rtfWebView = new WebView();
        private readonly string varVersion = "#VERSION#";
        private readonly string varReleaseDate = "#RELEASEDATE#";
        private readonly Font LicensePageFont = new Font("Arial", 10, FontStyle.None, FontDecoration.None);

        public readonly string txt;
        private Button agreeButton;
        private Button disAgreeButton;
        private ImageView imageLogo;
        private Label updatesInfo;
        private CheckBox DataUsageBox;
        private CheckBox AcceptLicenseBox;
        /// <summary>
        /// Initial checked state of the data-usage box. It is false and nothing here changes it, so
        /// the box always starts unticked whatever the saved setting is.
        /// </summary>
        private bool notifyDataPref = false;
        #endregion

        #region Public Methods

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="version"></param>
        /// <param name="date"></param>
        public AgreementDialog(string version, string date)
        {
            Resizable = true;
            Title = PromptMessages.LicenseAgreement;

            MinimumSize = new Size(800, 700);
            Size = new Size(700, 610);
            Icon = Icon.FromResource("Soltavex.Ape.Resources.220727_Ape_logo_notransparency-01.ico");
            WindowStyle = WindowStyle.Default;
            // Replaces the 800x700 minimum set above, so the window can shrink down to 360x520.
            this.MinimumSize = new Size(360, 520);
            this.Padding = UIStyles.BRICKS_PADDING;
            this.BackgroundColor = UIStyles.layout_Background;
            // When the plug-in is loaded, Rhino's main window owns the dialog; otherwise it has no
            // owner and is kept topmost so it stays above other windows.
            if (SoltavexApePlugIn.Instance.PluginLoaded)
                this.Owner = Rhino.UI.RhinoEtoApp.MainWindow;
            else
                this.Topmost = true;

            // Contents
            var topltext = new TableLayout();
            topltext.Padding = UIStyles.HEADER_PADDING;
            topltext.Spacing = UIStyles.layout_Spacing;
            topltext.Rows.Add(CreateAgreementLayout(version, date));
            Content = topltext;

            // Must run after the layout is built, because it subscribes to the buttons and check
            // boxes that CreateAgreementLayout stores in fields; called earlier, those fields
            // would still be null.
            this.InitializeComponents();
            // Default result; only CloseAndSave replaces it with Success.
            Result = Result.Cancel;
        }
        #endregion

        #region Controllers

        /// <summary>
        /// Builds the column with the logo, title, header and read-only licence text. The licence
        /// is RTF loaded from an embedded resource, and the header is a prompt message with its
        /// version and release-date placeholders filled in.
        /// </summary>
        public Control GetLicenseTextLayout(string version, string date)
        {
            var logoTransparent = CommonComponents.apeLogoModals;

            var rtc = new RichTextArea();
            rtc.Rtf = UIGeneralAssemblyMethods.GetEmbeddedResource("EULA AdaptivePartsEnvironment v1.0.rtf");
            rtc.ReadOnly = true;
            rtc.Height = 340;
            rtc.Width = 500;
            rtc.BackgroundColor = UIStyles.layout_Background;
            rtc.Font = UIStyles.eulaFont;
            rtc.SelectionFont = UIStyles.eulaFont;
            rtc.CaretIndex = 0;
            StringBuilder stbldr = new StringBuilder(PromptMessages.agreementDialog_Header);
            // StringBuilder.Replace substitutes every occurrence, e.g. version "2.1" replaces each
            // #VERSION# token in the template; a template without the token is left unchanged.
            stbldr.Replace(varVersion, version);
            stbldr.Replace(varReleaseDate, date);
            string header = stbldr.ToString();
            var title = UIGeneralAssemblyMethods.GetLabel(PromptMessages.agreementDialog_Title, false, false, "");
            title.TextAlignment = TextAlignment.Center;
            title.Font = new Font("sans-serif", 12, FontStyle.None, FontDecoration.None);

            var subtitle = UIGeneralAssemblyMethods.GetLabel(header, false, false, "");
            subtitle.TextAlignment = TextAlignment.Center;
            var textContents = new DynamicLayout();
            textContents.Add(logoTransparent);
            textContents.Add(title);
            textContents.Add(subtitle);
            // The null entries add empty spacer rows above and below the licence text.
            textContents.Add(null);
            textContents.Add(rtc);
            textContents.Add(null);
            textContents.Padding = UIStyles.CONTENT_PADDING;
            textContents.Spacing = UIStyles.layout_Spacing;

            return textContents;
        }

        /// <summary>
        /// Creates the Agree and Disagree buttons and both check boxes, keeps them in fields for
        /// InitializeComponents, and stacks them under the licence text in one table.
        /// </summary>
        private Control CreateAgreementLayout(string version, string date)
        {
            // create buttons
            this.agreeButton = UIGeneralAssemblyMethods.GetButton(PromptMessages.Agree, false);
            this.disAgreeButton = UIGeneralAssemblyMethods.GetButton(PromptMessages.Disagree, false);
            // Agree stays disabled until the acceptance box is ticked; EnableOrDisableAgreeButton
            // toggles it.
            this.agreeButton.Enabled = false;

            // Disagree is placed first and Agree second in the horizontal stack.
            StackLayout buttonsStack = UIGeneralAssemblyMethods.GetHorizontalStack(new List<Control> { this.disAgreeButton, this.agreeButton }, 200);

            DataUsageBox = new CheckBox { Text = PromptMessages.LicenseCollectData, Checked = notifyDataPref, ToolTip = PromptMessages.LicenseAllowUpdatesInfo, Font = UIStyles.contentFont };
            AcceptLicenseBox = new CheckBox { Text = PromptMessages.LicenseAcceptText, Font = UIStyles.contentFont };

            var TL = new TableLayout
            {
                Rows =
                {
                    GetLicenseTextLayout(version, date),
                    DataUsageBox,
                    AcceptLicenseBox,
                    buttonsStack
                },
                Padding = UIStyles.CONTENT_PADDING,
                Spacing = UIStyles.layout_Spacing
            };

            return TL;
        }
        #endregion
        #region Event Handlers

        #endregion

        #region Initialisation
        /// <summary>
        /// Wires the controls: the check boxes drive the setting and the Agree button state, Agree
        /// saves and closes, and Disagree closes with Cancel without writing anything.
        /// </summary>
        private void InitializeComponents()
        {
            this.DataUsageBox.CheckedChanged += EnableOrDisableDataUsage;
            this.AcceptLicenseBox.CheckedChanged += EnableOrDisableAgreeButton;

            this.agreeButton.Click += (sender, e) => CloseAndSave(sender, e);
            this.disAgreeButton.Click += (sender, e) =>
             {
                 this.Close(Result.Cancel);
             };
        }

        //test for data preferences
        private void EnableOrDisableDataUsage(object sender, EventArgs e)
        {
            // Writes the preference immediately on each toggle, so the stored value already
            // follows the box before either button is pressed, even if the user then disagrees.
            if (DataUsageBox.Checked == true)
            {
                SoltavexApePlugIn.Instance.Settings.SetBool("ChecksAndStatistics", true);
            }
            else
            {
                SoltavexApePlugIn.Instance.Settings.SetBool("ChecksAndStatistics", false);
            }
            return;
        }
        //test for license agreement
        private void EnableOrDisableAgreeButton(object sender, EventArgs e)
        {
            // Mirrors the acceptance box onto the Agree button, so unticking disables it again.
            if (AcceptLicenseBox.Checked == true)
            {
                this.agreeButton.Enabled = true;
            }
            else
            {
                this.agreeButton.Enabled = false;
            }

            return;
        }

        //close and save (for main button)
        private void CloseAndSave(object sender, EventArgs e)
        {
            // Checked is a nullable bool and is cast directly, so this relies on the box holding
            // true or false.
            SoltavexApePlugIn.Instance.Settings.SetBool("ChecksAndStatistics", (bool)DataUsageBox.Checked);

            // The result is set to Success first; ShowModal then blocks this handler until the
            // RunningMode dialog is closed.
            Close(Result.Success);
            var mode = new RunningMode();
            mode.ShowModal();
        }

        #endregion
    }
}
