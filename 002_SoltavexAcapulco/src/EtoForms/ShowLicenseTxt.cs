/*
 * Shows a modal About dialog for the Acapulco plug-in. It displays license HTML stamped with the
 * given version and date, and a checkbox whose state is saved to two plug-in settings. It also has
 * links that open web pages or a second dialog with third-party licenses. The constructor creates
 * the Save and Cancel buttons before building the layout, because the bottom row places them. It
 * wires the link clicks only after that, because the link buttons do not exist until CreateLayout
 * runs.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.UI;
using System;
using System.Runtime.InteropServices;
using Soltavex.Acapulco.Helpers;
using RhinoEtoApp = Rhino.UI.RhinoEtoApp;

namespace Soltavex.Acapulco.EtoForms
{
    [Guid("A0DBA72B-29A9-4739-9473-4D5E55814E1A")]
    public class ShowLicenseTxt : Dialog<bool>
    {
        /// <summary>
        /// The license HTML after LicenseTextChanges has filled in the date and version;
        /// CreateLayout loads it into htmlWebView.
        /// </summary>
        public readonly string txt;
        CheckBox DataUsageBox;
        WebView htmlWebView;
        WebView legalNotesHtml;
        string versionTxt;
        /// <summary>
        /// Serves both as the link's visible text and as the target passed to the process launcher,
        /// so it has no scheme.
        /// </summary>
        string soltavexUrl = "www.Soltavex.example";
        /// <summary>
        /// Only display text for the link; the privacy page address lives inside AcapulcoUrlClick.
        /// </summary>
        string acapulcoUrl = @"Acapulco Privacy Policy";
        /// <summary>
        /// Only display text; clicking it opens the third-party license dialog rather than a URL.
        /// </summary>
        string legalNoticesUrl = "Third Party Licenses.";
        LinkButton soltavexUrlLink;
        LinkButton legalNoticesUrlLink;
        LinkButton acapulcoUrlLink;

        public ShowLicenseTxt(string version, string date)
        {
            // Both web views get a fixed width of 400, which takes up part of the 950-wide dialog.
            htmlWebView = new WebView
            {
                Width = 400,
            };

            legalNotesHtml = new WebView
            {
                Width = 400,
            };

            versionTxt = version;
            // Must be set before CreateLayout, which loads this text into htmlWebView.
            txt = LicenseTextChanges.ReadAndChangeHTMLText(date, version);
            Title = "About Acapulco";
            Size = new Size(950, 700);

            DefaultButton = new Button { Text = "Save" };
            // Save writes both settings, logs to the Rhino command line and then closes the
            // dialog.
            DefaultButton.Click += SaveSettingsAndClose;

            AbortButton = new Button { Text = "Cancel" };
            AbortButton.Click += (sender, e) => Close(false);

            // CreateLayout assigns the link button fields and places DefaultButton and
            // AbortButton, so it has to run after the buttons above and before
            // InitializeComponents. Otherwise the Click subscriptions would hit null fields.
            Content = CreateLayout();
            InitializeComponents();
        }

        Eto.Forms.TableLayout CreateLayoutForThirdPartyLicenses()
        {
            // Reloads the HTML into the single legalNotesHtml field on each call, so every license
            // dialog shows this same WebView instance.
            legalNotesHtml.LoadHtml(LicenseTextChanges.ReadHtmlText("ThirdPartyLicenses"));
            var layout = new TableLayout
            {
                Padding = new Padding(0),
                Spacing = new Size(5, 10),
                Rows =
            {

                new TableRow(legalNotesHtml) { ScaleHeight = true },
            }
            }
            ;

            return layout;
        }

        TableLayout CreateLayout()
        {
            htmlWebView.LoadHtml(txt);

            #region About Tab

            // The initial checked state comes only from the "DataCollection" setting, even though
            // saving also writes "CheckForUpdates".
            DataUsageBox = new CheckBox
            {
                Text = "Enable automatic Update Checks and User Statistics",
                Checked = AcapulcoPlugIn.Instance.Settings.GetBool("DataCollection"),
                Font = new Font(Eto.Drawing.FontFamilies.Sans, 10, FontStyle.Bold, FontDecoration.None)
            };

            var acapulcoLogo = new ImageView
            {
                Size = new Size(50, 50),
                Image = Bitmap.FromResource("Soltavex.Acapulco.Resources.Acapulco_Logo_240x53_transparent.png"),
            };

            var soltavexLogo = new ImageView
            {
                Size = new Size(50, 50),
                Image = Bitmap.FromResource("Soltavex.Acapulco.Resources.Soltavex_logo_240x70.png"),
            };

            var legalNoticesTxt = new Label
            {
                Text = "Legal Notices",
                Font = new Font(Eto.Drawing.FontFamilies.Sans, 10, FontStyle.Bold, FontDecoration.None)
            };

            var licenceAndPrivacy = new Label
            {
                Text = "License and Privacy",
                Font = new Font(Eto.Drawing.FontFamilies.Sans, 10, FontStyle.Bold, FontDecoration.None)
            };

            var registeredTMLabel = new Label
            {
                Text = "The Acapulco logo is a registered trademark of Soltavex GmbH. " +
                "This software uses third party components, " +
                "for more information please refer ",
                Font = new Font(Eto.Drawing.FontFamilies.Sans, 9, FontStyle.None, FontDecoration.None)
            };

            var forInfoSeeLabel = new Label
            {
                Text = "For more information, please see the ",
                Font = new Font(Eto.Drawing.FontFamilies.Sans, 9, FontStyle.None, FontDecoration.None)
            };

            var versionLabel = new Label
            {
                Text = "Acapulco Version: " + versionTxt,
                Font = new Font(Eto.Drawing.FontFamilies.Sans, 8, FontStyle.None, FontDecoration.None)
            };

            var acapulcoDevBy = new Label
            {
                Text = "Acapulco is developed by",
                TextAlignment = TextAlignment.Center,
                Font = new Font(Eto.Drawing.FontFamilies.Sans, 8, FontStyle.None, FontDecoration.None)
            };

            soltavexUrlLink = new LinkButton
            {
                Text = soltavexUrl,
            };

            acapulcoUrlLink = new LinkButton
            {
                Text = acapulcoUrl,
            };

            legalNoticesUrlLink = new LinkButton
            {
                Text = legalNoticesUrl,
            };

            // This inner table holds the logo, version and license HTML. It is placed as a single
            // scaled row inside privacyLayout rather than shown on its own.
            var aboutLayout = new TableLayout
            {
                Padding = new Padding(0),
                Spacing = new Size(5, 10),

                Rows =
                {
                    new TableRow(), //Blank Spacing

                    new TableRow(new TableCell(acapulcoLogo)), //Logo

                    new TableRow(), //Blank Spacing

                    new TableRow(new TableCell(versionLabel)), //Version

                    new TableRow(), //Blank Spacing

                    new TableRow(new TableCell(licenceAndPrivacy)),

                    new TableRow(new TableCell(htmlWebView)) { ScaleHeight = true },

                    new TableRow(), //Blank Spacing

                }
            };

            #endregion
            #region Privacy / Data Tab
            var privacyPolicy = new DynamicLayout();
            privacyPolicy.BeginHorizontal();
            privacyPolicy.Add(forInfoSeeLabel);
            privacyPolicy.Add(acapulcoUrlLink);
            privacyPolicy.EndHorizontal();

            var legalNoticesLayout = new DynamicLayout();
            legalNoticesLayout.BeginHorizontal();
            // The trademark sentence ends with "refer ", so the link button placed beside it in
            // the same row completes the sentence.
            legalNoticesLayout.AddRow(registeredTMLabel, legalNoticesUrlLink);
            legalNoticesLayout.EndHorizontal();

            var privacyLayout = new TableLayout
            {
                Padding = new Padding(20),
                Spacing = new Size(5, 10),

                Rows =
                {
                    new TableRow(), //Blank Spacing
                    new TableRow(), //Blank Spacing
                    new TableRow(new TableCell(aboutLayout, true)) { ScaleHeight = true},
                    new TableRow(), //Blank Spacing
                    new TableRow(new TableCell(DataUsageBox)),
                    new TableRow(), //Blank Spacing
                    new TableRow(new TableCell(privacyPolicy)),
                    new TableRow(), //Blank Spacing
                    new TableRow(new TableCell(legalNoticesTxt)),
                    new TableRow(), //Blank Spacing
                    new TableRow(new TableCell(legalNoticesLayout)),
                    new TableRow(), //Blank Spacing
                    new TableRow(), //Blank Spacing
                    new TableRow(new TableLayout() { Padding = 0, Rows = { new TableRow() { Cells = { null, acapulcoDevBy, null }, ScaleHeight = false }, new TableRow(), new TableRow() { Cells = { null, soltavexLogo, null }, ScaleHeight = false } } }),
                    new TableRow(new TableLayout() { Padding = new Padding(25,0,25,0), Rows = { new TableRow() { Cells = { null, soltavexUrlLink, null }, ScaleHeight = false } } }),
                    new TableRow(new TableLayout() { Padding = 0, Rows = { new TableRow() { Cells = { AbortButton, null, DefaultButton }, ScaleHeight = false } } }),
                }
            };
            #endregion

            return privacyLayout;
        }

        void InitializeComponents()
        {
            // The three link buttons are created in CreateLayout, so these subscriptions depend on
            // the constructor calling that method first.
            soltavexUrlLink.Click += SoltavexUrlClick;
            acapulcoUrlLink.Click += AcapulcoUrlClick;
            legalNoticesUrlLink.Click += LegalNoticesUrlClick;
        }

        void SaveSettingsAndClose(object sender, EventArgs e)
        {
            SaveCurrentSettings();
            RhinoApp.WriteLine("Settings saved");
            Close(false);
        }

        /// <summary>
        /// One checkbox drives both settings, so update checks and statistics are always turned on
        /// or off together.
        /// </summary>
        void SaveCurrentSettings()
        {
            // Checked is a nullable bool and .Value throws when it is null. Eto only produces null
            // for a three-state checkbox, and this one is not three-state, so the value is always
            // true or false here.
            AcapulcoPlugIn.Instance.Settings.SetBool("CheckForUpdates", DataUsageBox.Checked.Value);
            AcapulcoPlugIn.Instance.Settings.SetBool("DataCollection", DataUsageBox.Checked.Value);
        }

        void SoltavexUrlClick(object sender, EventArgs e)
        {

            // Passing a bare address to Process.Start only works when the runtime hands it to the
            // shell. Where that fails, the catch block starts the platform's own launcher instead.
            try
            {
                System.Diagnostics.Process.Start(soltavexUrl);
            }
            catch (Exception)
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    // cmd treats an unescaped & as a command separator, so each one is prefixed
                    // with cmd's escape character ^. The escaped text is stored back into the
                    // field.
                    soltavexUrl = soltavexUrl.Replace("&", "^&");
                    // CreateNoWindow keeps a console window from flashing up while "start" hands
                    // the address to the default browser.
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("cmd", $"/c start {soltavexUrl}") { CreateNoWindow = true });
                }
                else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                {
                    System.Diagnostics.Process.Start("xdg-open", soltavexUrl);
                }
                else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                {
                    System.Diagnostics.Process.Start("open", soltavexUrl);
                }
                else
                {
                    // A bare throw rethrows the original Process.Start exception with its stack
                    // trace intact.
                    throw;
                }
            }
        }

        void AcapulcoUrlClick(object sender, EventArgs e)
        {
            // Unlike the Soltavex link, this target includes the https scheme and is kept local,
            // so the Windows escaping below does not change any field.
            string acapulcoPrivacyUrl = @"https://www.soltavex.example/acapulco-for-rhino/acapulco-privacy-policy/";
            try
            {
                System.Diagnostics.Process.Start(acapulcoPrivacyUrl);
            }
            catch (Exception)
            {
                // Same fallback as SoltavexUrlClick: with no shell handler, the URL is opened by
                // the platform's own launcher, and any other platform rethrows the first error.
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    acapulcoPrivacyUrl = acapulcoPrivacyUrl.Replace("&", "^&");
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("cmd", $"/c start {acapulcoPrivacyUrl}") { CreateNoWindow = true });
                }
                else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                {
                    System.Diagnostics.Process.Start("xdg-open", acapulcoPrivacyUrl);
                }
                else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                {
                    System.Diagnostics.Process.Start("open", acapulcoPrivacyUrl);
                }
                else
                {
                    throw;
                }
            }
        }

        void LegalNoticesUrlClick(object sender, EventArgs e)
        {
            // The dialog is built anew on each click, but its content wraps the shared
            // legalNotesHtml view.
            Dialog dialog = new Dialog()
            {
                Size = new Size(500, 400),
                Content = CreateLayoutForThirdPartyLicenses()
            };
            // ShowModal blocks until the license dialog is closed, and it is parented to Rhino's
            // main window rather than to this About dialog.
            dialog.ShowModal(RhinoEtoApp.MainWindow);
        }
    }
}
