/*
 * Hidden Rhino command that writes a notice to the command line, opens the agreement dialog
 * modally with two fixed strings, and returns a cancelled result after it closes.
 */
using Eto.Forms;
using Newtonsoft.Json;
using Rhino;
using Rhino.Commands;
using Rhino.UI;
using Serilog;


using Soltavex.Ape;
using Soltavex.Ape.UI;


namespace Ape
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance",
      "CA1812:AvoidUninstantiatedInternalClasses", Justification = "Instantiated by Rhino")]
    [CommandStyle(Style.Hidden)]
    public class apetoAgreementDialog : Rhino.Commands.Command
    {
        /// <summary>
        /// Set by the constructor Rhino calls, so Instance stays null until the command has been
        /// created.
        /// </summary>
        private static apetoAgreementDialog _instance;
        public apetoAgreementDialog()
        {
            _instance = this;
        }

        ///<summary>The only instance of this command.</summary>
        public static apetoAgreementDialog Instance
        {
            get { return _instance; }
        }

        ///<returns>The command name as it appears on the Rhino command line.</returns>
        public override string EnglishName
        {
            // Users run this command by typing apetoShowAgreement; Rhino registers it under this
            // string, not under the class name.
            get { return "apetoShowAgreement"; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {

            RhinoApp.WriteLine("Testing Agreement dialog...");

            // Never reassigned, so every run reports Cancel.
            Result ret = Result.Cancel;

            AgreementDialog TOS = new AgreementDialog("0.0.1", "August 1st, 2022");
            TOS.ShowModal(RhinoEtoApp.MainWindow);
            return ret;
        }
    }
}
