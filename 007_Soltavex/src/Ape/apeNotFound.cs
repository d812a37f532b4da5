/*
 * Hidden Rhino command that writes a line to the command line, then shows the license-not-found
 * dialog modally over Rhino's main window, and returns a cancelled result once it closes.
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
    public class apeNotFound : Rhino.Commands.Command
    {
        /// <summary>
        /// Set by the constructor Rhino calls, so Instance stays null until the command has been
        /// created.
        /// </summary>
        private static apeNotFound _instance;
        public apeNotFound()
        {
            _instance = this;
        }

        ///<summary>The only instance of this command.</summary>
        public static apeNotFound Instance
        {
            get { return _instance; }
        }

        ///<returns>The command name as it appears on the Rhino command line.</returns>
        public override string EnglishName
        {
            get { return "apeNotFound"; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {

            RhinoApp.WriteLine("Testing Update dialog...");

            // Never reassigned, so every run reports Cancel.
            Result ret = Result.Cancel;

            LicenseNotFound LNSD = new LicenseNotFound();
            // ShowModal blocks until the dialog closes.
            LNSD.ShowModal(RhinoEtoApp.MainWindow);
            return ret;
        }
    }
}
