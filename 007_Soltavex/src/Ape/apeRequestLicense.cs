/*
 * Hidden Rhino command that writes a line to the command line, shows a newly created license
 * request dialog modally over Rhino's main window, and returns a cancelled result afterwards.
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
    public class apeRequestLicense : Rhino.Commands.Command
    {
        /// <summary>
        /// Set by the constructor Rhino calls, so Instance stays null until the command has been
        /// created.
        /// </summary>
        private static apeRequestLicense _instance;
        public apeRequestLicense()
        {
            _instance = this;
        }

        ///<summary>The only instance of this command.</summary>
        public static apeRequestLicense Instance
        {
            get { return _instance; }
        }

        ///<returns>The command name as it appears on the Rhino command line.</returns>
        public override string EnglishName
        {
            get { return "apeRequestLicense"; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {

            RhinoApp.WriteLine("Testing Update dialog...");

            // Never reassigned, so every run reports Cancel.
            Result ret = Result.Cancel;

            // The dialog is created inline and not kept, so nothing reads it after ShowModal
            // returns.
            new RequestLicense().ShowModal(RhinoEtoApp.MainWindow);

            return ret;
        }
    }
}
