/*
 * Builds a Rhino options-dialog page for the plug-in's settings and saves the user's choices.
 * ApeSettingsPage creates its panel lazily and, on Apply, copies the language preference, the
 * checks-and-statistics flag and the scripting policy from the panel's view model into
 * ApePlugInConfigSettings. The panel sets an ApeOptionsPageViewModel as its DataContext before it
 * builds any controls, and the controls bind to that model's properties by name, so edits stay in
 * the model until Apply. The layout is a vertical splitter with a fixed header on top and
 * scrollable setting groups below. Help opens a help-desk address in the system browser, with
 * per-OS fallbacks if a direct launch throws.
 */
using Eto.Forms;
using Rhino.UI;
using Rhino.UI.Controls;
using Soltavex.Ape.UI;
using System;
using Soltavex.Ape.Data;
using Soltavex.Ape.UIStatic.ViewModels;
using Eto.Drawing;
using System.Runtime.InteropServices;

namespace Soltavex.Ape.UIStatic.Views
{
    class ApeSettingsPage : OptionsDialogPage
    {
        /// <summary>
        /// Created on the first read of PageControl and then reused; OnApply dereferences it
        /// without a null check, so PageControl must have been read before Apply runs.
        /// </summary>
        private ApeSettingsPageControlPanel _control;
        /// <summary>
        /// Set once OnHelp has opened the help-desk address and never cleared, so each page
        /// instance opens the browser at most once however often Help is pressed.
        /// </summary>
        private bool isUrlOpen { get; set; }
        public string HelpDeskURL { get; } = "https://helpdesk.example";
        public ApeSettingsPage(string englishPageTitle) : base(englishPageTitle) { }
        public override object PageControl 
        { 
            // Returns the same panel on every access, so the view model and any unsaved edits
            // persist while the dialog is open.
            get { return _control ?? (_control = new ApeSettingsPageControlPanel()); }
        }
        public override bool OnApply() 
        {   
            // This compares against the stored value before the assignments below overwrite it;
            // after them the two would always match. For example, if English is stored and German
            // is selected, the notice is shown modally and then German is saved.
            if (_control.GetDataContext().LanguagePreference != ApePlugInConfigSettings.LanguagePreference)
            {
                new GenericNotificationDialog(
                    PromptMessages.apeOptionsLanguageChange, 
                    PromptMessages.apeOptionsLanguageSettings
                    ).ShowModal(RhinoEtoApp.MainWindow);
            }
            
            
            // All three settings are copied from the view model even when unchanged, and only
            // here, so a cancelled dialog leaves the stored configuration untouched.
            ApePlugInConfigSettings.LanguagePreference = _control.GetDataContext().LanguagePreference;
            ApePlugInConfigSettings.ChecksAndStatisticsEnabled = _control.GetDataContext().ChecksAndStatisticsEnabled;
            ApePlugInConfigSettings.ScriptingPolicy = _control.GetDataContext().ScriptingPolicy;
            return base.OnApply();
        }
        public override void OnCancel() 
        {
            base.OnCancel();
        }
        /// <summary>
        /// Hides the Defaults button; OnDefaults only delegates to the base class.
        /// </summary>
        public override bool ShowDefaultsButton { get { return false; } }
        public override void OnDefaults() { base.OnDefaults(); }
        public override void OnHelp
            ()
        {
            // Only the first Help request on this instance launches the browser; later requests go
            // straight to the base handler.
            if (!isUrlOpen)
            {
                isUrlOpen = true;
                NavigateToUrl(HelpDeskURL);
            }
            base.OnHelp();
        }
        /// <summary>
        /// First tries to start the URL directly. If that throws, it hands the URL to the
        /// platform's opener: cmd's start on Windows, xdg-open on Linux, open on macOS. On any
        /// other platform it rethrows the original exception.
        /// </summary>
        private void NavigateToUrl(string url)
        {
            try
            {
                System.Diagnostics.Process.Start(url);
            }
            catch (Exception)
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    // cmd treats & as a command separator, so each & is escaped with ^ to keep a
                    // query string whole; a?x=1&y=2 becomes a?x=1^&y=2.
                    url = url.Replace("&", "^&");
                    // CreateNoWindow keeps the intermediate cmd console from appearing.
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("cmd", $"/c start {url}") { CreateNoWindow = true });
                }
                else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                {
                    System.Diagnostics.Process.Start("xdg-open", url);
                }
                else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                {
                    System.Diagnostics.Process.Start("open", url);
                }
                else { throw; }
            }
        }
    }
    /// <summary>
    /// Eto panel that holds the whole settings UI; its DataContext must stay an
    /// ApeOptionsPageViewModel because GetDataContext casts to that type.
    /// </summary>
    public class ApeSettingsPageControlPanel : Panel
    {
        /// <summary>
        /// Outer padding, row spacing and font shared by the groups, so every section has the same
        /// margins and text size.
        /// </summary>
        readonly int ContentPadding = 20;
        readonly Size ContentSpacing = new Size(5, 5);
        readonly Font OptionsPageFont = new Font("Arial", 8);

        public ApeSettingsPageControlPanel()
        {
            // Must be set before the Create methods run, because they call GetDataContext and bind
            // to properties of this object.
            this.DataContext = new ApeOptionsPageViewModel();

            var DynamicLayout = new DynamicLayout();

            var scrollableContent = new Scrollable();

            // The first panel is fixed and the splitter has zero width, so the header keeps its
            // size with no visible drag bar while the second panel gets the remaining height.
            var Spliter = new Splitter
            {
                Orientation = Orientation.Vertical,
                FixedPanel = SplitterFixedPanel.Panel1,
                SplitterWidth = 0
            };

            var headerGroup = CreateHeaderGroup();
            DynamicLayout.Add(headerGroup);
            Spliter.Panel1 = DynamicLayout;

            // The variable is reused for a new layout that stacks the setting groups in display
            // order.
            DynamicLayout = new DynamicLayout();
            
            var languageSettingsGroup = CreateLanguageSettingsGroup();
            DynamicLayout.Add(languageSettingsGroup);
            
            var securitySettingsGroup = CreateSecuritySettingsGroup();
            DynamicLayout.Add(securitySettingsGroup);
            
            var privacySettingsGroup = CreatePrivacySettingsGroup();
            DynamicLayout.Add(privacySettingsGroup);

            var licenseAndLegalNoticesGroup = CreateLicenseAndLegalNoticesGroup();
            DynamicLayout.Add(licenseAndLegalNoticesGroup);

            // A null entry adds an empty row that takes the spare height, so the groups stay
            // packed at the top when the page is taller than its content.
            DynamicLayout.Add(null);

            scrollableContent.Content = DynamicLayout;
            Spliter.Panel2 = scrollableContent;
            this.Content = Spliter;
        }
        /// <summary>
        /// This is a direct cast, so it throws InvalidCastException if DataContext is ever replaced
        /// with another type.
        /// </summary>
        public ApeOptionsPageViewModel GetDataContext()
        {
            return (ApeOptionsPageViewModel)this.DataContext;
        }
        
        /// <summary>
        /// Stacks the embedded logo above a label that shows the plug-in's version.
        /// </summary>
        private DynamicLayout CreateHeaderGroup()
        {
            var layout = new DynamicLayout()
            {
                Padding = ContentPadding,
            };
            
            var iconImage = new ImageView
            {
                Image = GetEmbeddedImage("220727_Ape_logo_notransparency-01.ico")
            };


            // The version is read from the plug-in instance once, at construction, and is not
            // bound, so it does not refresh.
            var versionLabel = new Label
            {
                Text = "Adaptive Parts Environment Version: " + SoltavexApePlugIn.Instance.Version,
                VerticalAlignment = VerticalAlignment.Center,
                Font = OptionsPageFont
            };
            var versionButton = new Button
            {
                Text = PromptMessages.apeOptionsCheckUpdates,
                Font = OptionsPageFont
            };
            
            layout.Add(iconImage);
            layout.Add(versionLabel);
            return layout;
        }
        /// <summary>
        /// Builds a row with a label, a disabled text box bound to BakeFolderPath, and a button
        /// that runs the view model's GetBakeFolderCommand, so the path can change only through
        /// that command.
        /// </summary>
        private DynamicLayout CreateGeneralSettingsGroup()
        {
            var layout = new DynamicLayout();
            var expandHeader = new LabelSeparator { Text = PromptMessages.apeOptionsGeneralSettings };
            
            layout.AddRow(expandHeader);

            var fileFolderLabel = new Label { 
                Text = PromptMessages.apeOptionsBakeFolder, 
                ToolTip = PromptMessages.apeOptionsDefaultFolder,
                VerticalAlignment = VerticalAlignment.Center,
                Font = OptionsPageFont
            };
            
            var fileFolderPath = new TextBox { 
                Enabled = false
            };
            fileFolderPath.BindDataContext<string>("Text", "BakeFolderPath");
            // A height of -1 leaves the height to the layout and fixes only the width at 200.
            fileFolderPath.Size = new Size(200, -1);
            fileFolderPath.Font = OptionsPageFont;

            var selectBakeFolderButton = new Button { 
                Text = PromptMessages.apeOptionsSelectFolder, 
                Command = GetDataContext().GetBakeFolderCommand,
                Font = OptionsPageFont
            };


            var stackLayout = new StackLayout
            {
                Orientation = Orientation.Horizontal,
                Padding = ContentPadding,
                Spacing = ContentSpacing.Width,
                Items =
                {
                    fileFolderLabel,
                    fileFolderPath,
                    selectBakeFolderButton
                },
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                VerticalContentAlignment = VerticalAlignment.Center

            };
            layout.AddRow(stackLayout);

            return layout;
        }
        private DynamicLayout CreateLanguageSettingsGroup()
        {
            var layout = new DynamicLayout();
            var expandHeader = new LabelSeparator { Text = PromptMessages.apeOptionsLanguageSettings };

            layout.AddRow(expandHeader);
            var languagePreferenceLabel = new Label()
            {
                Text = PromptMessages.apeOptionsLanguagePreference,
                Font = OptionsPageFont
            };
            
            // GetText maps each enum value to its localized name; a value outside the two handled
            // cases shows as empty text.
            var languagePreferenceDrop = new EnumDropDown<ApeLanguagePreference>()
            {
                GetText = e =>
                {
                    string value = "";
                    switch (e)
                    {
                        case ApeLanguagePreference.English:
                            value = PromptMessages.apeOptionsEnglish;
                            break;
                        case ApeLanguagePreference.German:
                            value = PromptMessages.apeOptionsGerman;
                            break;
                    }
                    return value;
                },
                Font = OptionsPageFont
            };
            // The binding links the drop-down's SelectedValue and the view model's
            // LanguagePreference by name, so renaming that property breaks the binding without a
            // compile error.
            languagePreferenceDrop.BindDataContext<ApeLanguagePreference>("SelectedValue", "LanguagePreference");
            var languagePreferenceNoticeLabel = new Label()
            {
                Text = PromptMessages.apeOptionsLanguageNotice,
                Font = OptionsPageFont
            };
            
            var dynamicLayout = new DynamicLayout
            {
                Padding = ContentPadding,
                Spacing = ContentSpacing
            };

            // The label and the drop-down share one row; the notice gets a row of its own beneath
            // them.
            dynamicLayout.AddRow(languagePreferenceLabel, languagePreferenceDrop);
            dynamicLayout.AddRow(languagePreferenceNoticeLabel);

            layout.Add(dynamicLayout);
            return layout;
        }
        private DynamicLayout CreateSecuritySettingsGroup()
        {
            DynamicLayout dynamicLayout = new DynamicLayout();
            LabelSeparator expandHeader = new LabelSeparator { Text = PromptMessages.apeOptionsSecuritySettings };
               
            dynamicLayout.AddRow(expandHeader);
            Label label = new Label()
            {
                Text = PromptMessages.apeOptionsExecuteScripts,
                ToolTip = PromptMessages.apeOptionsPolicyScripts,
                Font = OptionsPageFont
            };
            
            // Lists the ApeScriptingPolicy values; only AlwaysAsk and NeverAllow get localized
            // text, and any other value shows as empty.
            EnumDropDown<ApeScriptingPolicy> ApeScriptingPolicyDropDowm = new EnumDropDown<ApeScriptingPolicy>()
            {
                GetText = e =>
                {
                    string value = "";
                    switch (e)
                    {
                        case ApeScriptingPolicy.AlwaysAsk:
                            value = PromptMessages.apeOptionsAlwaysAsk;
                            break;
                        case ApeScriptingPolicy.NeverAllow:
                            value = PromptMessages.apeOptionsNeverAllow;
                            break;
                    }
                    return value;
                },
                Font = OptionsPageFont
            };

            // Binds by name to ScriptingPolicy, which OnApply later copies into
            // ApePlugInConfigSettings.
            ApeScriptingPolicyDropDowm.BindDataContext<ApeScriptingPolicy>("SelectedValue", "ScriptingPolicy");
            DynamicLayout dynamicLayout2 = new DynamicLayout()
            {
                Padding = ContentPadding,
                Spacing = ContentSpacing
            };
            dynamicLayout2.AddRow(label, ApeScriptingPolicyDropDowm);
            dynamicLayout.Add(dynamicLayout2);
            return dynamicLayout;
        }
        private DynamicLayout CreatePrivacySettingsGroup()
        {
            var layout = new DynamicLayout();
            var expandHeader = new LabelSeparator { Text = PromptMessages.apeOptionsPrivacySettings };

            layout.AddRow(expandHeader);

            var dynamicLayout = new DynamicLayout()
            {
                Padding = ContentPadding,
                Spacing = ContentSpacing
            };

            var label = new Label()
            {
                Text = PromptMessages.apeOptionsEnableChecks,
                Font = OptionsPageFont
            };
            // The check box is bound by name to ChecksAndStatisticsEnabled; its caption is a
            // separate label placed after it in the same row.
            var checkbox = new CheckBox();
            checkbox.BindDataContext<bool>("Checked", "ChecksAndStatisticsEnabled");
            checkbox.Font = OptionsPageFont;

            // The more-info link is built from the more-info message together with its link
            // message.
            var linkButton = PromptMessages.apeOptionsLegal_MoreInfo.GetLinkButton(false, PromptMessages.apeOptionsLegal_MoreInfoLink);


            // The trailing null row takes the spare height, so the link stays at the top of this
            // table.
            TableLayout privacyDialogLayout = new TableLayout();
            privacyDialogLayout.Rows.Add(linkButton);
            privacyDialogLayout.Rows.Add(null);

            dynamicLayout.AddSeparateRow(checkbox, label);
            dynamicLayout.AddSeparateRow(privacyDialogLayout);

            layout.Add(dynamicLayout);
            return layout;
        }
        private DynamicLayout CreateLicenseAndLegalNoticesGroup()
        {
            var layout = new DynamicLayout();
            var expandHeader = new LabelSeparator { Text = PromptMessages.apeOptionsLicenseNotices };

            layout.AddRow(expandHeader);

            var dynamicLayout = new DynamicLayout()
            {
                Padding = ContentPadding,
                Spacing = ContentSpacing
            };

            #region LicenseAgreement
            
            // The first row of this table puts the licensed-under text beside the end-user
            // agreement link. The second row lists the third-party notices vertically, and a null
            // row then absorbs extra height.
            var licenseTable = new TableLayout();

            var licensedUnderLabel = PromptMessages.apeOptionsLegal_LicensedUnder.GetLabel(false, false);
            var licensedLabel = PromptMessages.apeOptionsLegal_EndUser.GetLinkButton(false, PromptMessages.apeOptionsLegal_EndUserLink);

            var licensedStack1 = new StackLayout(new StackLayoutItem
            {
                Control = licensedUnderLabel,
            },
            new StackLayoutItem
            {
                Control = licensedLabel,
            })
            {
                Orientation = Orientation.Horizontal,
                HorizontalContentAlignment = HorizontalAlignment.Center
            };
            
            var perpRefsTitleLabel = PromptMessages.apeOptionsLegal_3rdP_Title.GetLabel(false, false);
            var perpRefsSerilogLabel = PromptMessages.apeOptionsLegal_3rdP_Serilog.GetLinkButton(false, PromptMessages.apeOptionsLegal_3rdP_Serilog_Link);
            var perpRefsJSONLabel = PromptMessages.apeOptionsLegal_3rdP_JSON.GetLinkButton(false, PromptMessages.apeOptionsLegal_3rdP_JSON_Link);
            var perpRefsXamlLabel = PromptMessages.apeOptionsLegal_3rdP_WPF.GetLinkButton(false, PromptMessages.apeOptionsLegal_3rdP_WPF_Link);
            var perpRefsExtendLabel = PromptMessages.apeOptionsLegal_3rdP_WPFExtended.GetLinkButton(false, PromptMessages.apeOptionsLegal_3rdP_WPFExtended_Link);
            var licensedStack2 = new StackLayout(
                new StackLayoutItem
                {
                    Control = perpRefsTitleLabel,
                },
                new StackLayoutItem
                {
                    Control = perpRefsSerilogLabel,
                },
                new StackLayoutItem
                {
                    Control = perpRefsJSONLabel,
                },
                new StackLayoutItem
                {
                    Control = perpRefsXamlLabel,
                },
                new StackLayoutItem
                {
                    Control = perpRefsExtendLabel,
                })
            {
                Orientation = Orientation.Vertical,
            };
            licensedStack2.Spacing = 2;
            licensedStack2.Padding = new Padding(0,4);

            licenseTable.Rows.Add(licensedStack1);
            licenseTable.Rows.Add(licensedStack2);
            licenseTable.Rows.Add(null);
            // The 12-pixel bottom padding separates the license notices from the developer block
            // below.
            licenseTable.Padding = new Padding(0, 4, 0, 12);

            dynamicLayout.AddSeparateRow(licenseTable);

            #endregion

            #region DevelopedBySoltavex

            // This label uses the Sans family rather than OptionsPageFont, at the same size of 8.
            var DevelopedBySoltavexLabel = new Label
            {
                Text = PromptMessages.apeOptionsDevelopersText,
                TextAlignment = TextAlignment.Center,
                Font = new Font(FontFamilies.Sans, 8),
            };
            var soltavexImg = new ImageView()
            {
                Size = new Size(50, 50),
                Image = GetEmbeddedImage("Soltavex_logo_240x70.png"),
            };
            // The view model's SoltavexUrl is passed as both constructor arguments.
            var soltavexLinkButton = new EtoLinkButton(GetDataContext().SoltavexUrl, GetDataContext().SoltavexUrl);

            // Each content cell has a null cell on either side, so those cells take the spare
            // width and centre the label and logo; ScaleHeight set to false keeps these rows from
            // stretching.
            dynamicLayout.AddSeparateRow(new TableLayout(new TableRow(null, DevelopedBySoltavexLabel, null) { ScaleHeight = false }, new TableRow(), new TableRow(null, soltavexImg, null) { ScaleHeight = false }) { Padding = 0 });
            // Same centring trick for the link, with 25-pixel side padding.
            dynamicLayout.AddSeparateRow(new TableLayout(new TableRow(null, soltavexLinkButton, null) { ScaleHeight = false }) { Padding = new Padding(25, 0, 25, 0) });

            #endregion


            layout.Add(dynamicLayout);
            return layout;
        }
        /// <summary>
        /// Searches this assembly's manifest resource names for the single one ending with the
        /// given file name. Enumerable.Single throws InvalidOperationException when no name matches
        /// or when more than one does, such as the same file embedded in two folders.
        /// </summary>
        private static Bitmap GetEmbeddedImage(string name)
        {
            var assembly = System.Reflection.Assembly.GetExecutingAssembly();
            var resourceName = assembly.GetManifestResourceNames();
            var resource = System.Linq.Enumerable.Single(resourceName, str => str.EndsWith(name));
            return Bitmap.FromResource(resource);
        }

        /// <summary>
        /// Opens the view model's SoltavexUrl with the same direct-start and per-OS fallback steps
        /// as NavigateToUrl, rethrowing on any platform other than Windows, Linux and macOS.
        /// </summary>
        private void SoltavexUrlClick(object sender, EventArgs e)
        {
            string url = GetDataContext().SoltavexUrl;
            try
            {
                System.Diagnostics.Process.Start(url);
            }
            catch (Exception)
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    url = url.Replace("&", "^&");
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("cmd", $"/c start {url}") { CreateNoWindow = true });
                }
                else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                {
                    System.Diagnostics.Process.Start("xdg-open", url);
                }
                else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                {
                    System.Diagnostics.Process.Start("open", url);
                }
                else { throw; }
            }
        }
    }
}
