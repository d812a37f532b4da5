using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Eto.Forms;
using Rhino;
using Rhino.PlugIns;
using Rhino.Runtime;
using Rhino.UI;
using ApeCommon;
using ApeCommon.Data.Tables;
using Ape.Data;
using Ape.Data.Tables;
using Soltavex.Ape.CommonUtils;
using Soltavex.Ape.Core.Elements.Hopper;
using Soltavex.Ape.Core.Elements.Hopper.Analysis;
using Soltavex.Ape.Data;
using Soltavex.Ape.EditMode;
using Soltavex.Ape.FileManagement;
using Soltavex.Ape.Helpers;
using Soltavex.Ape.UI;
using Soltavex.Ape.UIStatic.Views;

namespace Soltavex.Ape
{
    /// <summary>
    /// The A.P.E. plug-in. Its load asks for the agreement, runs the licence mode kept in the settings on the
    /// licence it needs (LicenseManager) and tells its state (ApeLicenseStateChecker), reminds of registration
    /// (ApeRegistrationStateChecker) and of an expiring or newer version (UpdateManager), registers the A.P.E.
    /// panel and the options page, hooks the document watchers and loads the extensions.
    /// </summary>
    public class SoltavexApePlugIn : PlugIn, ISoltavexPlugin
    {
        /// <summary>Days an install runs unregistered (apeRegister counts down from it).</summary>
        internal const int registerless_Maxruntime = 30;
        /// <summary>Days after install, and before the end of a licence or of a trial, at which reminders start.</summary>
        internal const int reminder_Register = 25, reminder_LicenseExpiring = 10, reminder_TrialExpiring = 5;

        const string LicenseModeKey = "LicenseMode";
        static ApeLicense apeLicense;
        static DateTime licenseExpiry = DateTime.MaxValue;
        ObjectReplacementBlocker objectWatcher;
        readonly GHScriptUserValidation scriptValidation = new GHScriptUserValidation();

        public SoltavexApePlugIn()
        {
            Instance = this;
        }

        public static SoltavexApePlugIn Instance { get; private set; }
        public static RhinoDoc Doc => RhinoDoc.ActiveDoc;
        internal static ApeLicense ApeLicense => apeLicense;
        /// <summary>The folder of the user's A.P.E. files, the one Licensing keeps its licences in.</summary>
        public static string AppDataFolder { get; } = Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "AdaptivePartsEnvironment")).FullName;
        internal static event EventHandler<OnLicenseChangeEventArgs> LicenseChange;
        public bool PluginLoaded => IsLoaded;

        protected override LoadReturnCode OnLoad(ref string errorMessage)
        {
            UIStyles.InitializeStyles();
            if (!VersionManager.CheckUserAgreement(this))
                return LoadReturnCode.ErrorShowDialog;
            VersionManager.MarkFirstRunCompleted();
            Instances.SetPlugin(this);
            Instances.SetDoc(Doc);
            ApeUserInfo.Initialize();

            ValidateApeLicenseState();
            if (!CheckRegistration())
                return LoadReturnCode.ErrorShowDialog;
            ShowVersionMessage();

            Panels.RegisterPanel(this, typeof(ApePanel), PromptMessages.panelTitle_tab, Properties.Resources._220727_Ape_logo_notransparency_01);
            ApeDefinitionTable.Initialize();
            ApeObjectTable.Initialize();
            GHSourceObjectTable.Initialize();
            ApeImportSettings.Initialize();
            ApeDefinitionTable.RegisterVerifier(typeof(GHElement), scriptValidation);
            ApeDocWatcher.Initialize();
            objectWatcher = new ObjectReplacementBlocker(Doc);
            Instances.ExtensionsDirectory = Path.Combine(Path.GetDirectoryName(Assembly.Location), "Extensions");
            ExtensionLoader.LoadExtensions(Instances.ExtensionsDirectory);
            // The commands of an extension whose own licence holds (PluginExtension.GetLicense) run as the plug-in's own;
            // the others' types stay loaded (documents holding their elements still read).
            foreach (var command in Instances.PluginExtensions.Where(e => e.GetLicense()).SelectMany(e => e.GetCommands()))
                RegisterCommand(command);
            LogSetupInformation(false);
            return LoadReturnCode.Success;
        }

        protected override void OptionsDialogPages(List<OptionsDialogPage> pages)
        {
            // apePanel opens it as "_OptionsPage AdaptiveParts".
            pages.Add(new ApeSettingsPage("AdaptiveParts"));
        }

        protected override void OnShutdown()
        {
            // Kept for the next start, whose agreement check compares it to spot a major upgrade.
            Settings.SetString("PlugInVersion", Version);
            objectWatcher?.Dispose();
            base.OnShutdown();
        }

        #region Licence
        /// <summary>
        /// Runs the plug-in in this mode and raises LicenseChange. Every mode but NoLicense runs on a valid
        /// A.P.E. licence of its kind held on this machine (a creator key for Creator and Internal, any key for
        /// Designer, a licence whose Edition names the mode for the others); without one the plug-in runs
        /// without licence and says why: an ended trial, or the licence-not-found dialog. save keeps the chosen
        /// mode for the next start.
        /// </summary>
        internal static void SetLicenseMode(LicenseMode mode, bool save)
        {
            if (save)
                Instance.Settings.SetEnumValue(LicenseModeKey, mode);
            var license = mode == LicenseMode.NoLicense ? null : FetchApeLicense(mode);
            bool valid = license != null && Licensing.IsValid(license) && license.Expiry >= DateTime.Today;
            var old = apeLicense.Mode;
            apeLicense.Mode = valid ? mode : LicenseMode.NoLicense;
            apeLicense.Edition = valid ? license.Edition : null;
            licenseExpiry = valid ? license.Expiry : DateTime.MaxValue;
            if (old != apeLicense.Mode)
                LicenseChange?.Invoke(Instance, new OnLicenseChangeEventArgs(old, apeLicense.Mode));
            if (mode == LicenseMode.Trial && license != null && license.Expiry < DateTime.Today)
                new GenericLicensingDialog(EtoGenericPopupCategory.EvaluationExpired).ShowModal(RhinoEtoApp.MainWindow);
            else if (mode != apeLicense.Mode)
                new LicenseNotFound().ShowModal(RhinoEtoApp.MainWindow);
        }

        static SoltavexLicense FetchApeLicense(LicenseMode mode)
        {
            var keys = LicenseManager.ApeProducts.SelectMany(LicenseManager.GetAvailableLicenseKeys);
            switch (mode)
            {
                case LicenseMode.Creator:
                case LicenseMode.Internal:
                    keys = keys.Where(LicenseManager.IsCreatorKey);
                    break;
                case LicenseMode.Designer:
                    break;
                default:
                    keys = keys.Where(k => string.Equals(LicenseManager.GetLicenseDetails(k)?.Edition, mode.ToString(), StringComparison.OrdinalIgnoreCase));
                    break;
            }
            return LicenseManager.FetchLicense(keys.ToList());
        }

        /// <summary>
        /// Runs the mode kept in the settings on its licence, tells the state on the command line and shows the
        /// reminder of a licence or trial that ends soon (once a day).
        /// </summary>
        internal void ValidateApeLicenseState()
        {
            Settings.TryGetEnumValue(LicenseModeKey, out LicenseMode mode);
            SetLicenseMode(mode, false);
            int daysLeft = (int)Math.Min(int.MaxValue, (licenseExpiry - DateTime.Today).TotalDays);
            switch (ApeLicenseStateChecker.CheckLicenseState())
            {
                case ApeLicenseState.Viewer:
                    RhinoApp.WriteLine(PromptMessages.etoLicenseState_Viewer);
                    break;
                case ApeLicenseState.Internal:
                    RhinoApp.WriteLine(PromptMessages.etoLicenseState_Internal);
                    break;
                case ApeLicenseState.EvaluationAndDaysLeft:
                    RhinoApp.WriteLine(PromptMessages.etoLicenseState_Trial);
                    if (daysLeft <= reminder_TrialExpiring)
                        Remind(EtoGenericPopupCategory.EvaluationExpiring);
                    break;
                default:
                    RhinoApp.WriteLine(LicenseManager.etoLicenseState_Licensed(apeLicense.Bundle));
                    if (daysLeft <= reminder_LicenseExpiring)
                        Remind(EtoGenericPopupCategory.LicensesAboutToExpire);
                    break;
            }
        }

        static void Remind(EtoGenericPopupCategory category)
        {
            if (VersionManager.IsTomorrow())
                new GenericLicensingDialog(category).ShowModal(RhinoEtoApp.MainWindow);
            else
                RhinoApp.WriteLine(PromptMessages.etoLicenseState_ExpirationReminderSkipped);
        }

        internal void RetryFetchLicense()
        {
            Settings.TryGetEnumValue(LicenseModeKey, out LicenseMode mode);
            SetLicenseMode(mode, false);
        }

        /// <summary>Keeps the running mode in the user's record (saved when save is true).</summary>
        internal void UpdateUserLicense(bool save)
        {
            ApeUserInfo.Instance.UserLicenseType = apeLicense.Mode;
            if (save)
                ApeUserInfo.Instance.Write();
        }

        public bool HasDeveloperLicense() => apeLicense.Bundle == FeatureBundle.Full || apeLicense.Bundle == FeatureBundle.FullExtended;
        /// <summary>Asked by the Grasshopper components (late bound): any licence held; creating definitions needs a developer one.</summary>
        public bool HasLicense() => apeLicense.Bundle != FeatureBundle.NoLicense;
        public bool CreationAllowed() => HasDeveloperLicense();
        public bool CanPermitFreeAccessElementBase() => apeLicense.Mode == LicenseMode.Internal;
        public FeatureBundle GetFeatureBundle() => apeLicense.Bundle;
        public Guid GetId() => Id;
        #endregion

        /// <summary>
        /// Tells the days left to run unregistered; from reminder_Register days after install the registration
        /// dialog comes once a day, and once registerless_Maxruntime days are used up at every start without
        /// the skip. Returns false when the plug-in is still unregistered then.
        /// </summary>
        bool CheckRegistration()
        {
            var used = DateTime.Today - VersionManager.GetPluginInstallDate();
            int daysLeft = Math.Max(0, registerless_Maxruntime - Math.Max(0, (int)used.TotalDays));
            var state = ApeRegistrationStateChecker.CheckRegistrationState();
            if (state == ApeRegistrationState.Registered)
                RhinoApp.WriteLine(PromptMessages.etoActivation_CommandLineRegistered);
            else if (state == ApeRegistrationState.UnregisteredDaysLeft)
                RhinoApp.WriteLine(daysLeft == 1 ? PromptMessages.etoActivation_CommandLineReminderLastDay : PromptMessages.etoActivation_CommandLineReminderRegistrationDays + " " + daysLeft);
            else if (state == ApeRegistrationState.UnregisteredRemindRegister && !VersionManager.IsTomorrow())
                RhinoApp.WriteLine(PromptMessages.etoActivation_CommandLineReminderSkipped);
            else if (new RegisterPluginDialog(state == ApeRegistrationState.UnregisteredNoDaysLeft ? 0 : daysLeft, false).ShowModal(RhinoEtoApp.MainWindow) != DialogResult.Ok && state == ApeRegistrationState.UnregisteredNoDaysLeft)
            {
                Dialogs.ShowMessage(PromptMessages.etoActivation_CommandLineReminderNotRegistered, Name, ShowMessageButton.OK, ShowMessageIcon.Error);
                return false;
            }
            return true;
        }

        /// <summary>The expired-version notice, the expiring-version and newer-version reminders (see UpdateManager).</summary>
        void ShowVersionMessage()
        {
            var updateManager = new UpdateManager(ApeVersionConfig.Instance);
            Settings.TryGetBool("RemindMeTommorow", out bool remindTomorrow);
            bool remind = !remindTomorrow || VersionManager.IsTomorrow();
            if (updateManager.Expired)
                new ExpiredVersionDialog(updateManager.CurrentVersion).ShowModal(RhinoEtoApp.MainWindow);
            else if (!updateManager.UpToDate && remind)
                new ExpiredVersionRemainingDialog(updateManager.CurrentVersion, updateManager.DaysLeftForExpiration).ShowModal(RhinoEtoApp.MainWindow);
            else if (updateManager.NewVersionAvailable && remind)
                new UpdateNewDialog().ShowModal(RhinoEtoApp.MainWindow);
            RhinoApp.WriteLine(updateManager.VersionStatus);
        }

        /// <summary>Sends the setup (isUpdate: again, after an upgrade) and today's use, when the user allowed it.</summary>
        internal async void LogSetupInformation(bool isUpdate)
        {
            if (!ApePlugInConfigSettings.ChecksAndStatisticsEnabled)
                return;
            bool known = Settings.TryGetString("SetupId", out string setupId);
            if (!known)
                Settings.SetString("SetupId", setupId = Guid.NewGuid().ToString());
            var setupInfo = new SetupInfo
            {
                ProductName = Name,
                ProductVersion = Version,
                ProductId = Id.ToString(),
                InstallId = setupId,
                RhinoVersion = RhinoApp.Version.ToString(),
                OperatingSystemProductName = HostUtils.OperatingSystemProductName,
                MachineId = HostUtils.DeviceId.ToString(),
                TimeZoneId = TimeZoneInfo.Local.Id,
            };
            if (!known)
                await SoltavexServer.AddSetupInformation(setupInfo);
            else if (isUpdate)
                await SoltavexServer.UpdateSetupInformation(setupInfo);
            await SoltavexServer.AddUsageInformation(setupId, Version);
        }

        /// <summary>The user trusts the scripts of this element: they are recorded as checked and the element verified again.</summary>
        internal static void AuthenticateGHScriptElement(Guid elementId)
        {
            if (ApeDefinitionTable.GetFromGeometryID(elementId)?.ElementBase is GHElement element)
                Instance.AuthenticateGHScriptElement(element);
        }

        /// <summary>The same for an element at hand: the Grasshopper import component calls it late bound on the plug-in.</summary>
        public void AuthenticateGHScriptElement(GHElement element)
        {
            scriptValidation.Validate(element);
            ApeDefinitionTable.Verify(element);
        }
    }
}
