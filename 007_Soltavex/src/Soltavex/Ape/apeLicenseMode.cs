/*
 * Opens the RunningMode dialog modally over Rhino's main window so the user can pick a licensing
 * mode, and logs before and after.
 */
using Rhino;
using Rhino.Commands;
using Rhino.UI;
using Serilog;

namespace Soltavex.Ape
{
    public class apeLicenseMode : Command
    {
        public apeLicenseMode()
        {
            _instance = this;
        }

        private static apeLicenseMode _instance;
        public static apeLicenseMode Instance => _instance;

        public override string EnglishName => "apeLicenseMode";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            Log.Information("Executing apeLicenseMode command...");
            // Show a dialog to select licensing mode
            var dialog = new RunningMode();
            dialog.ShowModal(RhinoEtoApp.MainWindow);
            // This call runs only after ShowModal returns, which happens once the dialog has
            // closed.
            dialog.BringToFront();

            Log.Information("apeLicenseMode command executed succesfully!");
            return Result.Success;
        }
    }
}
