/*
 * A hidden, obsolete Rhino command that opens the RunningMode dialog modally over Rhino's main
 * window and always reports success.
 */
using Soltavex.Ape.UI;
using Rhino.Commands;
using Rhino.PlugIns;
using Rhino.UI;
using System;

namespace Soltavex.Ape
{
    [Obsolete("Use 'apeLicenseMode' instead")]
    [CommandStyle(Style.Hidden)]
    public class apeGetLicense : Command
    {
        private static apeGetLicense _instance;

        public apeGetLicense()
        {
            // Each construction overwrites _instance, so Instance returns the most recently
            // created command.
            _instance = this;
        }

        ///<summary>The only instance of the apeGetLicense command.</summary>
        public static apeGetLicense Instance => _instance;

        public override string EnglishName => "apeGetLicense";
        protected override Result RunCommand(Rhino.RhinoDoc doc, RunMode mode)
        {
            RunningMode dlg = new RunningMode();
            dlg.ShowModal(RhinoEtoApp.MainWindow);
            // ShowModal blocks until the dialog closes, so this line runs only after the dialog is
            // dismissed.
            dlg.BringToFront();

            return Result.Success;
        }
    }
}
