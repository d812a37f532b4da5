using Rhino;
using Rhino.Commands;
using System;
using Rhino.UI;
using Serilog;
using Soltavex.CommonUtils;
using Soltavex.Acapulco.Helpers;
using Soltavex.Acapulco.EtoForms;
using System.Globalization;

namespace Soltavex.Acapulco.Commands
{
    [System.Runtime.InteropServices.Guid("255544A8-21DB-4E11-A6D0-4261CA9DDF35")]
    public class ShowLicense : Command
    {
        UpdateManager updateManager;

        public ShowLicense()
        {
        }
        
        ///<summary>The only instance of this command.</summary>
        public static ShowLicense Instance { get; private set; }

        public override string EnglishName => "acAboutAcapulco";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            updateManager = new UpdateManager(AcapulcoVersionConfig.Instance);

            string version = updateManager.CurrentVersion;

            // Formats with the en-US culture so the month name in the build date is always
            // English. For example a build date of 5 March 2024 renders as "05, March 2024".
            string creationDate = updateManager.CreationDate.ToString("dd, MMMM yyyy", CultureInfo.GetCultureInfo("en-US"));

            ShowLicenseTxt licenseWindow = new ShowLicenseTxt(version, creationDate);
            licenseWindow.ShowModal(RhinoEtoApp.MainWindow);

            return Result.Success;
        }
    }
}
