/*
 * Hidden Rhino command that opens the license key entry dialog modally over Rhino's main window,
 * constructed with a null argument, and returns a cancelled result afterwards.
 */
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.UI;


using Soltavex.Ape;
using Soltavex.Ape.UI;

namespace Ape
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance",
      "CA1812:AvoidUninstantiatedInternalClasses", Justification = "Instantiated by Rhino")]
    [CommandStyle(Style.Hidden)]
    public class Test_LicenseEntry : Rhino.Commands.Command
    {
        /// <summary>
        /// Set by the constructor Rhino calls, so Instance stays null until the command exists.
        /// </summary>
        private static Test_LicenseEntry _instance;
        public Test_LicenseEntry()
        {
            _instance = this;
        }

        ///<summary>The only instance of this command.</summary>
        public static Test_LicenseEntry Instance
        {
            get { return _instance; }
        }

        ///<returns>The command name as it appears on the Rhino command line.</returns>
        public override string EnglishName
        {
            get { return "Test_LicenseEntry"; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {

            // Never reassigned, so every run reports Cancel to Rhino.
            Result ret = Result.Cancel;

            ApeEnterLicenseKey ID = new ApeEnterLicenseKey(null);
            // Blocks until the dialog closes.
            ID.ShowModal(RhinoEtoApp.MainWindow);
            return ret;
        }
    }
}
