/*
 * Works out how many days remain in the unregistered period from the plug-in install date, then
 * opens the registration dialog with that count.
 */
using Rhino;
using Rhino.Commands;
using Rhino.UI;
using System;
using Serilog;
using Soltavex.Ape.Helpers;

namespace Soltavex.Ape
{
    public class apeRegister : Command
    {
        public apeRegister()
        {
            _instance = this;
        }

        private static apeRegister _instance;
        public static apeRegister Instance => _instance;

        public override string EnglishName => "apeRegister";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            Log.Information("Executing apeRegister command...");
            // Calculate the remaining registerless days
            var elapsedDays = DateTime.Today - VersionManager.GetPluginInstallDate();
            // An install date in the future would give a negative span, so the span is clamped to
            // zero and the count cannot exceed the maximum.
            if (elapsedDays.TotalDays < 0) elapsedDays = TimeSpan.Zero;

            // If registerless_Maxruntime were 30 and the install date 12 days back, this gives 30
            // - 12 = 18. The int cast drops any fraction of a day.
            int remainingRegisterlessDays = SoltavexApePlugIn.registerless_Maxruntime - (int)elapsedDays.TotalDays;

            // Once the period has run out the difference turns negative. For example, 40 elapsed
            // days against 30 allowed gives -10, which is floored to 0.
            if (remainingRegisterlessDays < 0) remainingRegisterlessDays = 0;

            // Show the plugin registration dialog
            var dialog = new RegisterPluginDialog(remainingRegisterlessDays, false);
            dialog.ShowModal(RhinoEtoApp.MainWindow);
            dialog.BringToFront();
            Log.Information("Completed apeRegister execution!");
            return Result.Success;
        }
    }
}
