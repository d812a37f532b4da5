/*
 * Translates the plug-in's current license mode into an ApeLicenseState. No license gives Viewer,
 * a trial gives EvaluationAndDaysLeft, and beta and internal map to their own states.
 */
using Soltavex.Ape.RhinoUtils.Utilities;

namespace Soltavex.Ape.Data
{
    internal static class ApeLicenseStateChecker
    {
        public static ApeLicenseState CheckLicenseState()
        {
            var ApeLicense = SoltavexApePlugIn.ApeLicense;
            var reminder1 = SoltavexApePlugIn.reminder_LicenseExpiring;
            var reminder2 = SoltavexApePlugIn.reminder_TrialExpiring;
            var apeInfo = ApeUserInfo.Instance;

            var ls = ApeLicenseState.Undetermined;

            switch (ApeLicense.Mode)
            {
                case LicenseMode.NoLicense:
                    ls= ApeLicenseState.Viewer;
                    break;
                case LicenseMode.Trial:
                    ls= ApeLicenseState.EvaluationAndDaysLeft;
                    break;
                case LicenseMode.Beta:
                    ls = ApeLicenseState.Beta;
                    break;
                case LicenseMode.Internal:
                    ls= ApeLicenseState.Internal;
                    break;
                // Every other LicenseMode value falls through to Licensed, so this method never
                // returns Undetermined.
                default:
                    ls = ApeLicenseState.Licensed;
                    break;
            }

            return ls;
        }
    }
}
