/*
 * Hidden Rhino command that logs through Serilog before and after showing the beta license
 * registration dialog modally over Rhino's main window, then reports success.
 */
using Eto.Forms;
using Newtonsoft.Json;
using Rhino;
using Rhino.Commands;
using Rhino.UI;
using Serilog;


using Soltavex.Ape;
using Soltavex.Ape.UI;
using Soltavex.Ape.Helpers;


namespace Ape
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance",
      "CA1812:AvoidUninstantiatedInternalClasses", Justification = "Instantiated by Rhino")]
    [CommandStyle(Style.Hidden)]
    public class apeRegisterTest : Rhino.Commands.Command
    {
        /// <summary>
        /// Set by the constructor Rhino calls, so Instance stays null until the command has been
        /// created.
        /// </summary>
        private static apeRegisterTest _instance;
        public apeRegisterTest()
        {
            _instance = this;
        }

        ///<summary>The only instance of this command.</summary>
        public static apeRegisterTest Instance
        {
            get { return _instance; }
        }

        ///<returns>The command name as it appears on the Rhino command line.</returns>
        public override string EnglishName
        {
            get { return "apeRegisterTest"; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            Log.Information("Executing apeRegister command...");

            BETA_LicenseRegisterDialog tLicenseRegisterDialog = new BETA_LicenseRegisterDialog(0, null);
            // ShowModal blocks, so the statements after it run only once the dialog has closed.
            tLicenseRegisterDialog.ShowModal(RhinoEtoApp.MainWindow);
            tLicenseRegisterDialog.BringToFront();

            // Written only when the dialog returns normally; an exception thrown from the dialog
            // skips this entry and reaches Rhino.
            Log.Information("Completed apeRegister execution!");
            // Unlike the dialog commands that return Cancel, this one reports Success on every
            // normal run.
            return Result.Success;
        }
    }
}
