/*
 * Hidden Rhino command that shows the license mode dialog modally over Rhino's main window, then
 * returns a cancelled result when the dialog closes.
 */
using ApeCommon.Data.Tables;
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
    public class Test_LicenseMode : Rhino.Commands.Command
    {
        /// <summary>
        /// Set by the constructor Rhino calls, so Instance stays null until the command has been
        /// created.
        /// </summary>
        private static Test_LicenseMode _instance;
        public Test_LicenseMode()
        {
            _instance = this;
        }

        ///<summary>The only instance of this command.</summary>
        public static Test_LicenseMode Instance
        {
            get { return _instance; }
        }

        ///<returns>The command name as it appears on the Rhino command line.</returns>
        public override string EnglishName
        {
            get { return "Test_LicenseMode"; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {

            // Never reassigned, so the command reports Cancel whatever the dialog does.
            Result ret = Result.Cancel;

            ApeLicenseMode LM = new ApeLicenseMode();
            // Blocks until the dialog is closed.
            LM.ShowModal(RhinoEtoApp.MainWindow);
            return ret;
        }
    }
}
