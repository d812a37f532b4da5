/*
 * A hidden command that hands the license check to SoltavexApePlugIn.ValidateApeLicenseState and
 * logs around the call. It prints nothing itself and reports success whatever the check decides.
 */
using Rhino;
using Rhino.Commands;
using Serilog;

namespace Soltavex.Ape
{
    [CommandStyle(Style.Hidden)]
    public class apeValidateLicense : Command
    {
        public apeValidateLicense()
        {
            _instance = this;
        }

        private static apeValidateLicense _instance;
        public static apeValidateLicense Instance => _instance;

        public override string EnglishName => "apeValidateLicense";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            Log.Information("Executing apeValidateLicense command...");
            // Check for a license and determine the license state

            SoltavexApePlugIn.Instance.ValidateApeLicenseState();

            Log.Information("Completed apeValidateLicense execution!");
            return Result.Success;
        }
    }
}
