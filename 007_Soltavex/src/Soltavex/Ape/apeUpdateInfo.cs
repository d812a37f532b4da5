/*
 * Opens RegisterPluginDialog modally with updateExistingInfo set to true and a day count of zero.
 * apeRegister, by contrast, passes the computed remaining days and false.
 */
using Rhino;
using Rhino.Commands;
using Rhino.UI;

namespace Soltavex.Ape
{
    public class apeUpdateInfo : Command
    {
        public apeUpdateInfo()
        {
            _instance = this;
        }

        private static apeUpdateInfo _instance;
        public static apeUpdateInfo Instance => _instance;

        public override string EnglishName => "apeUpdateInfo";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Show the plugin registration dialog in view-only mode
            var dialog = new RegisterPluginDialog(0, updateExistingInfo: true);
            dialog.ShowModal(RhinoEtoApp.MainWindow);
            dialog.BringToFront();

            return Result.Success;
        }
    }
}
