/*
 * Hidden Rhino command that writes a line to the command line, then shows the running-mode dialog
 * modally over Rhino's main window, returning a cancelled result once it closes.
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
    public class apeRunningMode : Rhino.Commands.Command
    {
        /// <summary>
        /// Set by the constructor Rhino calls, so Instance stays null until the command has been
        /// created.
        /// </summary>
        private static apeRunningMode _instance;
        public apeRunningMode()
        {
            _instance = this;
        }

        ///<summary>The only instance of this command.</summary>
        public static apeRunningMode Instance
        {
            get { return _instance; }
        }

        ///<returns>The command name as it appears on the Rhino command line.</returns>
        public override string EnglishName
        {
            get { return "apeRunningMode"; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {

            RhinoApp.WriteLine("Testing Update dialog...");

            // Never reassigned, so the command reports Cancel whatever the dialog does.
            Result ret = Result.Cancel;

            RunningMode RMD = new RunningMode();
            // ShowModal blocks until the dialog is closed.
            RMD.ShowModal(RhinoEtoApp.MainWindow);
            return ret;
        }
    }
}
