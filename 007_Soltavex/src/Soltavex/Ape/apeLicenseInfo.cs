/*
 * Writes the plug-in's license mode, feature bundle and edition to the command line, reading them
 * from the static SoltavexApePlugIn.ApeLicense. Serilog entries mark the start and finish.
 */
using Rhino;
using Rhino.Commands;
using Serilog;

namespace Soltavex.Ape
{
    public class apeLicenseInfo : Command
    {
        public apeLicenseInfo()
        {
            _instance = this;
        }

        private static apeLicenseInfo _instance;
        public static apeLicenseInfo Instance => _instance;

        public override string EnglishName => "apeLicenseInfo";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            Log.Information("Executing apeLicenseInfo command...");
            // Print license information
            RhinoApp.WriteLine(SoltavexApePlugIn.Instance.Name + " License Mode - " + SoltavexApePlugIn.ApeLicense.Mode.ToString());

            // This line and the ones around it read ApeLicense without a null check, so the
            // plug-in must have set it before this command runs.
            RhinoApp.WriteLine(SoltavexApePlugIn.Instance.Name + " Feature Bundle - " + SoltavexApePlugIn.ApeLicense.Bundle.ToString());

            RhinoApp.WriteLine(SoltavexApePlugIn.Instance.Name + " License Edition - " + SoltavexApePlugIn.ApeLicense.Edition);

            Log.Information("Completed apeLicenseInfo execution!");
            return Result.Success;
        }
    }
}
