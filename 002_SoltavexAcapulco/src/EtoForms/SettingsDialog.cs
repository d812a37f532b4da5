/*
 * Lets the user edit the plug-in's stored preferences: interface language, update checks, error
 * reports and usage statistics. The constructor reads the current values into fields through
 * GetCurrentSettings, copies them onto the controls and lays them out under a Preferences heading.
 * Save writes the control states back to the same setting keys and closes, and Cancel closes
 * without writing.
 */
using System;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using Serilog;

namespace Soltavex.Acapulco.EtoForms
{
    class SettingsDialog : Dialog<bool>
    {
        


        /// <summary>
        /// Copies of the stored settings, filled by GetCurrentSettings and used only to give the
        /// controls their initial state.
        /// </summary>
        bool CheckForUpdates;
        bool ReportErrors;
        bool ParticipateInData;
        string CurrentLang;
        private CheckBox cbCheckforUpdates;
        private CheckBox cbReportErrors;
        private CheckBox cbParticipate;
        private DropDown cbLanguage;



        /// <summary>
        /// Expression-bodied, so each access builds a new array; entry 0 is the fallback language,
        /// and the strings serve both as the shown items and as the keys matched by SelectedKey.
        /// </summary>
        private static string[] SupportedLanguages => new[] {
            "English",
            "German",
        };

        public SettingsDialog()
        {
            cbCheckforUpdates = new CheckBox { Text = "Check for plug-in Updates" };
            cbReportErrors = new CheckBox { Text = "Send error reports" };
            cbParticipate = new CheckBox { Text = "Send usage statistics" };
            cbLanguage = new DropDown { DataStore = SupportedLanguages };
            // Must run before the controls receive their initial values below.
            GetCurrentSettings();
            
            Size = new Size(420, 220);
            Title = AcapulcoPlugIn.Instance.Name + " Settings";
            Resizable = false;
            WindowStyle = WindowStyle.Default;
            // Eto triggers the default button on Enter and the abort button on Escape.
            DefaultButton = new Button { Text = "Save" };
            DefaultButton.Click += SaveSettingsAndClose;
            AbortButton = new Button { Text = "Cancel" };
            AbortButton.Click += (sender, e) => Close(false);

            cbCheckforUpdates.Checked = CheckForUpdates;
            cbReportErrors.Checked = ReportErrors;
            cbParticipate.Checked = ParticipateInData;
            // Selects the entry whose key equals the stored string; with no stored language this
            // is "English" from the fallback.
            cbLanguage.SelectedKey = CurrentLang;

            var settingsLayout = new TableLayout
            {
                Padding = new Padding(5, 10, 5, 5),
                Spacing = new Size(5, 5),
                Rows =
                {
                    new TableRow( new TableCell(new Label { Text = "Language" }), cbLanguage),
                    new TableRow( new TableCell(cbCheckforUpdates)),
                    new TableRow( new TableCell(cbReportErrors)),
                    new TableRow( new TableCell(cbParticipate)),
                }
            };

            var buttonLayout = new TableLayout
            {
                Padding = new Padding(5, 10, 5, 5),
                Spacing = new Size(5, 5),
                Rows =
                {
                    new TableRow(null, DefaultButton, AbortButton, null),
                }
            };

            var layout = new DynamicLayout
            {
                Padding = new Padding(5, 10, 5, 5),
                Spacing = new Size(5, 5),
            };
            layout.AddSeparateRow(new Label { Text = "Preferences" }, new Rhino.UI.Controls.LabelSeparator());
            layout.AddSeparateRow(settingsLayout);
            layout.AddCentered(buttonLayout);

            Content = layout;
        }

        /// <summary>
        /// Only the language read checks its outcome: when no PrefLanguage string is stored, the
        /// first supported language is used.
        /// </summary>
        private bool GetCurrentSettings()
        {
            AcapulcoPlugIn.Instance.Settings.TryGetBool("CheckForUpdates", out CheckForUpdates);
            AcapulcoPlugIn.Instance.Settings.TryGetBool("ReportErrors", out ReportErrors);
            AcapulcoPlugIn.Instance.Settings.TryGetBool("DataCollection", out ParticipateInData);
            if (!AcapulcoPlugIn.Instance.Settings.TryGetString("PrefLanguage", out CurrentLang))
            {
                CurrentLang = SupportedLanguages[0];
            }
            return true;
        }

        private void SaveSettingsAndClose(object sender, EventArgs e)
        {
            SaveCurrentSettings();
            Rhino.RhinoApp.WriteLine("Settings saved");
            // The result is false here just as on Cancel, so saving shows only through the stored
            // settings and the command-line message.
            Close(false);
        }

        private void SaveCurrentSettings()
        {
            // Checked.Value needs a non-null state, which holds because each box was given a bool
            // in the constructor and none is three-state.
            AcapulcoPlugIn.Instance.Settings.SetBool("CheckForUpdates", cbCheckforUpdates.Checked.Value);
            AcapulcoPlugIn.Instance.Settings.SetBool("ReportErrors", cbReportErrors.Checked.Value);
            AcapulcoPlugIn.Instance.Settings.SetBool("DataCollection", cbParticipate.Checked.Value);
            AcapulcoPlugIn.Instance.Settings.SetString("PrefLanguage", cbLanguage.SelectedKey);
        }
    }
}
