/*
 * Hidden Rhino command that writes a notice to the command line, shows the beta registration
 * dialog modally over Rhino's main window, and returns a cancelled result once it closes.
 */
using Eto.Forms;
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
    public class apetoRegistrationDialog : Rhino.Commands.Command
    {
        /// <summary>
        /// Set by the constructor Rhino calls, so Instance stays null until the command has been
        /// created.
        /// </summary>
        private static apetoRegistrationDialog _instance;
        public apetoRegistrationDialog()
        {
            _instance = this;
        }

        ///<summary>The only instance of this command.</summary>
        public static apetoRegistrationDialog Instance
        {
            get { return _instance; }
        }

        ///<returns>The command name as it appears on the Rhino command line.</returns>
        public override string EnglishName
        {
            get { return "apetoRegistrationDialog"; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {

            RhinoApp.WriteLine("Testing Update dialog...");

            // Never reassigned, so every run reports Cancel.
            Result ret = Result.Cancel;

            BETA_RegistrationDialog EDG = new BETA_RegistrationDialog();
            // ShowModal blocks until the dialog is closed, and only then does the method return.
            EDG.ShowModal(RhinoEtoApp.MainWindow);

            return ret;
        }
    }
}
