/*
 * Drives plug-in start-up and shutdown: license agreement, version checks, toolbar removal after a
 * version change, usage reporting and update prompts. OnLoad lets CheckMajorUpgrade and
 * ReStageToolbarFile read the stored PlugInVersion before anything overwrites it, and OnShutdown
 * writes the running version back for the next load. Server calls are made only when the
 * CheckForUpdates setting is true, and the notifyUpdate flag set here is consumed later by the
 * idle handler.
 */
using Eto.Forms;
using Soltavex.Acapulco.EtoForms;
using Soltavex.Acapulco.Helpers;
using Soltavex.CommonUtils;
using Rhino;
using Rhino.PlugIns;
using Rhino.Runtime;
using Rhino.UI;
using Serilog;
using Serilog.Events;
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Soltavex.Acapulco
{
  public partial class AcapulcoPlugIn : PlugIn
  {
    private UpdateManager updateManager;
    /// <summary>
    /// Set during OnLoad when CheckForUpdates is on; the idle handler shows the update dialog while
    /// it is true, and ShowUpdateDialog clears it.
    /// </summary>
    private bool notifyUpdate;

    protected override LoadReturnCode OnLoad(ref string errorMessage)
    {
      Rhino.UI.Panels.RegisterPanel(this, typeof(NameObjectsPanel), "Acapulco Name Objects", Properties.Resources.AcapulcoLogoIcon32x32_ico);
      // Runs before acceptance is read, because it may reset AcceptPlugin to false and force the
      // agreement dialog again.
      CheckMajorUpgrade();
      bool acceptAgreement;
      PlugIn.GetPluginSettings(Instance.Id, true).TryGetBool("AcceptPlugin", out acceptAgreement);

      updateManager = new UpdateManager(AcapulcoVersionConfig.Instance);

      if (acceptAgreement == false)
      {
        // Formats the creation date as "dd, MMMM yyyy" with the en-US culture, so the month name
        // is English.
        // Show License Agreement
        var agreementDialog = new AgreementDialog(updateManager.CurrentVersion, updateManager.CreationDate.ToString("dd, MMMM yyyy", CultureInfo.GetCultureInfo("en-US"))) { Topmost = true };
        agreementDialog.ShowModal(RhinoEtoApp.MainWindow);

        if (agreementDialog.Result == Rhino.Commands.Result.Success)
        {
          Log.Information("user agreed to Plugin license..");

          acceptAgreement = true;
          Settings.SetBool("AcceptPlugin", acceptAgreement);
          // The logger is configured here, after acceptance, and setup information is then sent if
          // the user allowed it.
          SetupLogging();
          StoreSetupInformation();
        }
        else
        {
          Log.Information("Unloading Plugin..");
          Rhino.UI.Dialogs.ShowMessage("Plugin will not load. Restart Rhino to try again.", Instance.Name + " License Agreement and Privacy Settings", ShowMessageButton.OK, ShowMessageIcon.Error);
          // Returning this code stops the plug-in from loading, so RegisterEvents is never
          // reached.
          return LoadReturnCode.ErrorShowDialog;
        }
      }
      else
      {
        LogUsageForToday();
        ReStageToolbarFile();

        Log.Information("Checking version information...");
        Log.Information("Current version: " + Instance.Version);
        Log.Information("Latest version avaiable: " + updateManager.LatestVersion);

        var loadResult = ShowStartupMessage();
        bool checkForUpdates;
        Settings.TryGetBool("CheckForUpdates", out checkForUpdates);
        if (checkForUpdates)
        {
          notifyUpdate = true;
        }

        if (loadResult != LoadReturnCode.Success)
        {
          return loadResult;
        }
      }

      // Document event handlers are hooked only on a path that got past the agreement, so
      // deletions are tracked only after acceptance.
      RegisterEvents();
      return base.OnLoad(ref errorMessage);
    }

    private void CheckMajorUpgrade()
    {
      string lastVersion;
      Settings.TryGetString("PlugInVersion", out lastVersion);
      if (!string.IsNullOrEmpty(lastVersion))
      {
        // Check that the major version numbers are the same
        if (string.CompareOrdinal(lastVersion, 0, Version, 0, 1) != 0)
        {
          // Different major version number, ask for the agreement again
          Settings.SetBool("AcceptPlugin", false);
        }
      }
    }

    /// <summary>
    /// Sends at most one usage entry per day, and only with permission, a stored SetupId and a
    /// LastUsed date other than today. Without a SetupId it registers the setup instead, and if
    /// LastUsed is missing nothing is sent. Exceptions are logged as warnings rather than thrown.
    /// </summary>
    private async void LogUsageForToday()
    {
      bool userPermission;
      Settings.TryGetBool("CheckForUpdates", out userPermission);
      if (!userPermission)
      {
        return;
      }
      try
      {
        string SetupId;
        if (Settings.TryGetString("SetupId", out SetupId))
        {
          DateTime lastUsedDate;
          if (Settings.TryGetDate("LastUsed", out lastUsedDate))
          {
            if (lastUsedDate != DateTime.Today)
            {
              // The date is saved before the server call, so a failed call still counts today as
              // reported.
              Settings.SetDate("LastUsed", DateTime.Today);
              await SoltavexServer.AddUsagaInformation(SetupId, Version);
            }
          }
        }
        else
        {
          StoreSetupInformation();
        }
      }
      catch (Exception ex)
      {
        Log.Warning(ex.Message);
      }
    }

    private void SetupLogging()
    {
      // Gives "soltavex_acapulco.log" under the roaming AppData Soltavex folder; monthly files,
      // keeping 5.
      var logFilename = "Soltavex Acapulco".ToLower().Replace(" ", "_") + ".log";
      var logFilepath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Soltavex", logFilename);

      Log.Logger = new LoggerConfiguration()
          .WriteTo.File(logFilepath, LogEventLevel.Verbose, outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}", rollingInterval: RollingInterval.Month, retainedFileCountLimit: 5)
          .CreateLogger();

      if (HostUtils.RunningOnWindows)
      {
        Log.Information($"Operating System: Windows {HostUtils.OperatingSystemVersion}, {HostUtils.OperatingSystemEdition}");
      }
      Log.Information(string.Format("Rhino Version:{0}", RhinoApp.Version));
    }

    /// <summary>
    /// Gathers product, Rhino, OS, language, device and time-zone details, sending them only when
    /// CheckForUpdates is true. With isUpdate it resends them under the stored SetupId; otherwise
    /// the server assigns a new id. As async void, callers cannot wait for it or see its
    /// exceptions.
    /// </summary>
    private async void StoreSetupInformation(bool isUpdate = false)
    {
      bool userPermission;
      Settings.TryGetBool("CheckForUpdates", out userPermission);
      if (!userPermission)
      {
        return;
      }
      var setupInfo = new SetupInfo();

      setupInfo.ProductName = AcapulcoPlugIn.Instance.Name;
      setupInfo.ProductVersion = AcapulcoPlugIn.Instance.Version;
      setupInfo.ProductId = AcapulcoPlugIn.Instance.Id.ToString();

      setupInfo.RhinoVersion = RhinoApp.Version.ToString();
      setupInfo.OperatingSystemProductName = HostUtils.OperatingSystemProductName;
      setupInfo.MachineId = HostUtils.DeviceId.ToString();
      var culture = new System.Globalization.CultureInfo(Rhino.ApplicationSettings.AppearanceSettings.LanguageIdentifier);
      setupInfo.RhinoLanguage = culture.EnglishName;
      culture = new System.Globalization.CultureInfo((int)HostUtils.CurrentOSLanguage);
      setupInfo.OperatingSystemLanguage = culture.EnglishName;
      setupInfo.TimeZoneId = TimeZoneInfo.Local.Id;

      if (isUpdate)
      {
        string SetupId;
        Settings.TryGetString("SetupId", out SetupId);
        setupInfo.InstallId = SetupId;
        await SoltavexServer.UpdateSetupInformation(setupInfo);
      }
      else
      {
        // A null id means registration failed; SetupId and LastUsed then stay unset, so the next
        // load tries to register again through LogUsageForToday.
        string SetupId = await SoltavexServer.AddSetupInformation(setupInfo);
        if (SetupId != null)
        {
          Settings.SetString("SetupId", SetupId);
          Settings.SetDate("LastUsed", DateTime.Today);
          await SoltavexServer.AddUsagaInformation(SetupId, Version);
        }
        else
        {
          Log.Information("SetupId is NULL, could not store setup information!");
        }
      }
    }

    protected override void OnShutdown()
    {
      // Saved on every shutdown; the next load's CheckMajorUpgrade and ReStageToolbarFile compare
      // against it.
      Settings.SetString("PlugInVersion", Version);
      base.OnShutdown();
    }

    /// <summary>
    /// Acts only when a stored PlugInVersion exists and differs, ignoring case, from the running
    /// version: it deletes the per-user toolbar file and its backup, stores the running version and
    /// resends setup information as an update. On a first run, with no stored version, nothing
    /// happens.
    /// </summary>
    private void ReStageToolbarFile()
    {
      var PlugInVersion = base.Settings.GetString("PlugInVersion", null);
      if (!String.IsNullOrEmpty(PlugInVersion))
      {
        if (String.Compare(base.Version, PlugInVersion, System.StringComparison.OrdinalIgnoreCase) != 0)
        {
          var maindir = new StringBuilder();
          maindir.Append(Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData));
          // For Rhino 7 and plug-in name N this gives
          // %AppData%\McNeel\Rhinoceros\7.0\UI\Plug-ins\N.rui, and the copy below gives the same
          // folder with N.rui.rui_bak.
          maindir.AppendFormat(@"\McNeel\Rhinoceros\{0}.0\UI\Plug-ins\", RhinoApp.Version.Major);

          var realtoolbardir = new StringBuilder();
          // The folder prefix is copied out before maindir gets the .rui name appended, so both
          // paths share it.
          char[] realtoolbardirconvert = new char[maindir.Length];
          maindir.CopyTo(0, realtoolbardirconvert, 0, maindir.Length);

          realtoolbardir.Append(realtoolbardirconvert);
          realtoolbardir.AppendFormat("{0}.rui.rui_bak", Instance.Name);

          maindir.AppendFormat("{0}.rui", Instance.Name);

          var path = maindir.ToString();
          var bakpath = realtoolbardir.ToString();

          Log.Information("Checking if toolbar present in: " + path);
          if (System.IO.File.Exists(path))
          {
            try
            {
              System.IO.File.Delete(path);
            }
            catch
            {
              Log.Information(".rui File not found");
            }
            Log.Information("Deleted toolbar from " + path);
          }

          if (System.IO.File.Exists(bakpath))
          {
            try
            {
              System.IO.File.Delete(bakpath);
            }
            catch
            {
              Log.Information(".rui_bak File not found");
            }
            Log.Information("Deleted toolbar backup from " + bakpath);
          }

          // Updating PlugInVersion here means the files are removed once per version change rather
          // than on every load.
          base.Settings.SetString("PlugInVersion", base.Version);
          StoreSetupInformation(true);

          Log.Information("Saved current version settings for v: " + base.Version);
        }
      }
    }

    /// <summary>
    /// Offers the update only when a newer version exists: Rhino 6 opens _TestPackageManager, later
    /// versions open _PackageManager, and earlier versions get no dialog. notifyUpdate is cleared
    /// in every case, so the idle handler shows the prompt at most once after each load.
    /// </summary>
    private void ShowUpdateDialog()
    {
      if (updateManager.NewVersionAvailable)
      {
        Log.Information("Current version is outdated. Prompt to update");
        if (RhinoApp.Version.Major == 6)
        {
          var updateDialog = new UpdateDialog(Instance.Name, updateManager.LatestVersion) { Topmost = true };
          updateDialog.ShowModal();
          updateDialog.BringToFront();
          if (updateDialog.Result)
          {
            RhinoApp.RunScript("_TestPackageManager ", true);
            Log.Information("Starting the package manager to update...");
          }
          else
          {
            Log.Information("Update ignored");
          }
        }
        else if (RhinoApp.Version.Major > 6)
        {
          var updateDialog = new UpdateDialog(Instance.Name, updateManager.LatestVersion) { Topmost = true };
          updateDialog.ShowModal();
          updateDialog.BringToFront();
          if (updateDialog.Result)
          {
            RhinoApp.RunScript("_PackageManager ", true);
            Log.Information("Starting the package manager to update...");
          }
          else
          {
            Log.Information("Update ignored");
          }
        }
      }
      notifyUpdate = false;
    }

    /// <summary>
    /// Chooses one start-up message from the update manager: the expired dialog, the update dialog,
    /// or a "Loaded" line for an up-to-date version. Every branch returns Success, so a dialog
    /// answer does not block loading.
    /// </summary>
    public LoadReturnCode ShowStartupMessage()
    {
      var expiredVersionDialog = new ExpiredVersionDialog(updateManager.CurrentVersion);
      var updateVersionDialog = new UpdateVersionDialog(updateManager.CurrentVersion, updateManager.DaysLeftForExpiration);

      if (updateManager.Expired)
      {
        expiredVersionDialog.ShowModal(RhinoEtoApp.MainWindow);
        expiredVersionDialog.BringToFront();

        return expiredVersionDialog.Result ? LoadReturnCode.Success : LoadReturnCode.Success;
      }
      else if (!updateManager.Expired && !updateManager.UpToDate)
      {
        // Check for new update notification frequency
        bool remindUpdateTomorrowSetting;
        Instance.Settings.TryGetBool("RemindMeTommorow", out remindUpdateTomorrowSetting);
        // Shows the dialog when no reminder is set, or when one is set and ReminderDate has
        // passed; e.g. a reminder dated yesterday passes, one dated today does not.
        if (!remindUpdateTomorrowSetting || remindUpdateTomorrowSetting && IsTomorrow())
        {
          Rhino.RhinoApp.WriteLine("Loaded " + Instance.Name + "\n" + updateManager.VersionStatus);
          updateVersionDialog.ShowModal(RhinoEtoApp.MainWindow);
          updateVersionDialog.BringToFront();
          return updateVersionDialog.Result ? LoadReturnCode.Success : LoadReturnCode.Success;
        }
      }
      else if (updateManager.UpToDate)
      {
        Rhino.RhinoApp.WriteLine("Loaded " + Instance.Name);
      }

      return LoadReturnCode.Success;
    }
  }
}
