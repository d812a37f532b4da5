/*
 * Keeps the plugin's agreement, first-run, install-date and reminder state in the plugin's
 * persistent settings and answers date-based questions from it. CheckUserAgreement first lets
 * CheckMajorUpgrade clear a stored agreement, then shows the agreement dialog when none is
 * recorded. IsFirstRun, GetPluginInstallDate and IsTomorrow read what MarkFirstRunCompleted,
 * SetPluginInstallDate and SkipReminderDialogsUntilTomorrow store under the keys declared at the
 * top. The obsolete members derive beta expiry and evaluation days from ApeVersionConfig.
 */
using System;
using System.IO;
using System.Reflection;
using Soltavex.Ape.UI;
using Rhino;
using Rhino.PlugIns;
using Rhino.UI;
using Serilog;
using System.Linq;
using System.Globalization;
using Eto.Forms;
using Eto.Drawing;
using Form = Eto.Forms.Form;

namespace Soltavex.Ape.Helpers
{
    static class VersionManager
    {
        internal const string FIRSTRUN_KEY = "apeCompletedFirstRun";
        internal const string SKIP_DIALOGS_TIMESTAMP = "ReminderDate";
        internal const string INSTALL_DATE_KEY = "apeInstallDate";

        internal static bool CheckUserAgreement(SoltavexApePlugIn plugin)
        {
            // Runs before Agreed is read, because a major version change resets Agreed to false,
            // which makes the dialog below appear again.
            CheckMajorUpgrade(plugin);

            bool agreed;
            plugin.Settings.TryGetBool("Agreed", out agreed);
            if (!agreed)
            {
                // Formats with the en-US culture so the month name in the creation date is always
                // English, e.g. "05, March 2024".
                var culture = CultureInfo.GetCultureInfo("en-US");
                var dialog = new AgreementDialog(ApeVersionConfig.Instance.Version, ApeVersionConfig.Instance.CreationDate.ToString("dd, MMMM yyyy", culture)) { Topmost = true };
                dialog.ShowModal(RhinoEtoApp.MainWindow);

                // Only a Success result records the agreement with today's date; any other result
                // shows an error and returns false without writing Agreed, so the dialog comes
                // back on the next check.
                if (dialog.Result == Rhino.Commands.Result.Success)
                {
                    agreed = true;
                    plugin.Settings.SetBool("Agreed", agreed);
                    plugin.Settings.SetDate("Date", DateTime.Today);
                }
                else
                {
                    Dialogs.ShowMessage("Plugin will not load", plugin.Name + " " + PromptMessages.LicenseAgreement, ShowMessageButton.OK, ShowMessageIcon.Error);
                    return false;
                }
            }
            return true;
        }

        [System.Obsolete("Evaluation is stored in the license")]
        internal static void EndEvaluation()
        {
            // A period of 0 makes IsInEvaluation true only while less than one whole day has
            // passed since the install date.
            ApeVersionConfig.Instance.SetEvaluationPeriod(0);
        }

        /// <summary>
        /// Check if version "a.b.c" syncronic with current version "a.x.y"
        /// if not then plugin will render question agreement
        /// </summary>
        private static void CheckMajorUpgrade(SoltavexApePlugIn plugin)
        {
            string version;
            plugin.Settings.TryGetString("PlugInVersion", out version);

            // Only the first character of each version is compared: stored "2.3.1" against current
            // "3.0.0" compares '2' with '3', differs, and resets the agreement and statistics
            // consent; an empty stored version returns without writing anything.
            if (string.IsNullOrEmpty(version) || string.CompareOrdinal(version, 0, plugin.Version, 0, 1) == 0)
                return;

            plugin.Settings.SetString("PlugInVersion", plugin.Version);
            plugin.Settings.SetBool("Agreed", false);
            plugin.Settings.SetBool("ChecksAndStatistics", false);
            plugin.LogSetupInformation(true);
        }

        internal static bool IsFirstRun()
        {
            // A missing key means first run, and this check also writes today's date as the
            // install date, so each call made before MarkFirstRunCompleted stamps the date again.
            if (!SoltavexApePlugIn.Instance.Settings.Keys.Contains(FIRSTRUN_KEY))
            {
                Log.Information("Running plugin for the first time");
                SetPluginInstallDate();
                return true;
            }
            return false;
        }

        internal static void MarkFirstRunCompleted()
        {
            // Goes through IsFirstRun, so completing the first run also sets the install date to
            // today when the key was still missing.
            if (IsFirstRun())
            {
                Log.Information("First time run is now considered completed");
                SoltavexApePlugIn.Instance.Settings.SetBool(FIRSTRUN_KEY, true);
            }
        }

        internal static void ResetFirstRun()
        {
            SoltavexApePlugIn.Instance.Settings.DeleteItem(FIRSTRUN_KEY);
            SoltavexApePlugIn.Instance.SaveSettings();
        }


        /**********************
         * EVALUATION & BETA: *
         **********************/
        [System.Obsolete]
        public static bool IsVersionExpired()
        {
            var versionConfig = ApeVersionConfig.Instance;
            if (versionConfig.IsBeta)
            {
                // Only beta builds expire: with ExpirationDays 30, 31 days after CreationDate
                // gives true and exactly 30 gives false.
                if ((DateTime.Today - versionConfig.CreationDate).TotalDays > versionConfig.ExpirationDays)
                {
                    return true;
                }
            }
            return false;
        }

        [System.Obsolete]
        internal static bool IsAboutToExpire(out int daysLeft)
        {
            daysLeft = 0;
            var versionConfig = ApeVersionConfig.Instance;
            if (versionConfig.IsBeta)
            {
                var daysRunning = DateTime.Today - versionConfig.CreationDate;
                // daysLeft is set even when false is returned and goes negative past the
                // threshold: WarningLV1Days 20 and 25 days running give -5 and true; non-beta
                // builds give 0 and false.
                daysLeft = versionConfig.WarningLV1Days - daysRunning.Days;
                if (daysRunning.TotalDays > versionConfig.WarningLV1Days)
                {
                    return true;
                }
            }
            return false;
        }

        [System.Obsolete]
        internal static bool IsInEvaluation(out int daysLeft)
        {
            daysLeft = 0;
            var startDate = GetPluginInstallDate();
            var dayspan = DateTime.Today - startDate;
            // Whole days since install are used and the last day still counts: with
            // EvaluationPeriod 14, day 14 gives daysLeft 0 and true, day 15 gives -1 and false.
            daysLeft = ApeVersionConfig.Instance.EvaluationPeriod - dayspan.Days;
            if (dayspan.Days <= ApeVersionConfig.Instance.EvaluationPeriod)
            {
                return true;
            }
            return false;
        }

        [System.Obsolete]
        internal static bool IsBeta()
        {
            return ApeVersionConfig.Instance.IsBeta;
        }

        /// <summary>
        /// Get the stored install date, falling back to the creation date of the plugin folder
        /// </summary>
        internal static DateTime GetPluginInstallDate()
        {
            DateTime date;
            if (SoltavexApePlugIn.Instance.Settings.TryGetDate(INSTALL_DATE_KEY, out date))
            {
                return date;
            }
            // Without a stored date, the UTC creation time of the folder holding this assembly is
            // used and stored for later calls; unlike DateTime.Today, it can carry a time of day.
            Log.Error("Installation date was not properly set");
            var fileInfo = new DirectoryInfo(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
            date = fileInfo.CreationTimeUtc;
            SoltavexApePlugIn.Instance.Settings.SetDate(INSTALL_DATE_KEY, date);
            return date;
        }

        internal static void SetPluginInstallDate()
        {
            SetPluginInstallDate(DateTime.Today);
        }

        internal static void SetPluginInstallDate(DateTime date)
        {
            SoltavexApePlugIn.Instance.Settings.SetDate(INSTALL_DATE_KEY, date);
        }

        [System.Obsolete]
        internal static bool IsRegisteredForBeta(out string userEmail)
        {
            userEmail = null;
            string email;

            if (SoltavexApePlugIn.Instance.Settings.TryGetString("BetaEmail", out email))
            {
                if (!string.IsNullOrEmpty(email)) 
                {
                    userEmail = email;
                    return true;
                }
            }
            return false;
        }

        [System.Obsolete]
        internal static bool IsAlreadyRegistered()
        {
            string email;
            // True whenever the UserEmail key can be read, whatever its value, unlike
            // IsRegisteredForBeta, which also requires a non-empty string.
            return SoltavexApePlugIn.Instance.Settings.TryGetString("UserEmail", out email);
        }

        internal static bool IsTomorrow()
        {
            var result = false;
            var today = DateTime.Today;
            var timeStamp = DateTime.MinValue;
            if (!SoltavexApePlugIn.Instance.Settings.TryGetDate(SKIP_DIALOGS_TIMESTAMP, out timeStamp))
            {
                return true;
            }
            // True only when today is later than the stored day; SkipReminderDialogsUntilTomorrow
            // stores today, so this stays false until the date changes.
            if (DateTime.Compare(today, timeStamp) > 0)
            {
                result = true;
            }
            return result;
        }

        internal static void SkipReminderDialogsUntilTomorrow()
        {
            SoltavexApePlugIn.Instance.Settings.SetDate(SKIP_DIALOGS_TIMESTAMP, DateTime.Today);
        }
    }
}
