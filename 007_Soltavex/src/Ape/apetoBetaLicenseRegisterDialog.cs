/*
 * Hidden Rhino command that writes a notice, shows the beta license registration dialog modally
 * with 0 and a fixed sample e-mail string as its arguments, and returns a cancelled result once it
 * closes.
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
    public class apetoBetaLicenseRegisterDialog : Rhino.Commands.Command
    {
        /// <summary>
        /// Set by the constructor Rhino calls, so Instance stays null until the command has been
        /// created.
        /// </summary>
        private static apetoBetaLicenseRegisterDialog _instance;
        public apetoBetaLicenseRegisterDialog()
        {
            _instance = this;
        }

        ///<summary>The only instance of this command.</summary>
        public static apetoBetaLicenseRegisterDialog Instance
        {
            get { return _instance; }
        }

        ///<returns>The command name as it appears on the Rhino command line.</returns>
        public override string EnglishName
        {
            get { return "apetoBetaLicenseRegisterDialog"; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {

            RhinoApp.WriteLine("Testing Update dialog...");

            // Never reassigned, so the command reports Cancel whatever the dialog does.
            Result ret = Result.Cancel;

            BETA_LicenseRegisterDialog BLR = new BETA_LicenseRegisterDialog(0, "tester@mail.example");
            // ShowModal blocks until the dialog closes.
            BLR.ShowModal(RhinoEtoApp.MainWindow);
            return ret;
        }
    }
}
