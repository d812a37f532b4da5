/*
 * Hidden Rhino command that prints a notice to the command line, then shows a generic notification
 * dialog built from a prompt-message constant and the string "test", and returns a cancelled
 * result after the dialog closes.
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
    public class apeNewGenericPopup : Rhino.Commands.Command
    {
        /// <summary>
        /// Set by the constructor Rhino calls, so Instance stays null until the command has been
        /// created.
        /// </summary>
        private static apeNewGenericPopup _instance;
        public apeNewGenericPopup()
        {
            _instance = this;
        }

        ///<summary>The only instance of this command.</summary>
        public static apeNewGenericPopup Instance
        {
            get { return _instance; }
        }

        ///<returns>The command name as it appears on the Rhino command line.</returns>
        public override string EnglishName
        {
            get { return "apeNewGenericPopup"; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {


            // Written before the dialog opens, so the notice appears on the command line first.
            RhinoApp.WriteLine("Testing Popup dialog...");

            // Never reassigned, so the command always reports Cancel.
            Result ret = Result.Cancel;

            GenericNotificationDialog GPD = new GenericNotificationDialog(PromptMessages.etoPopUps_CheckEmail, "test");
            // Blocks until the dialog is closed.
            GPD.ShowModal(RhinoEtoApp.MainWindow);
            return ret;
        }
    }
}
