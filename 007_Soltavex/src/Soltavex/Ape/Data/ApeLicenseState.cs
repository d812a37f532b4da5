/*
 * License states covering evaluation, viewer, licensed, unlicensed, expiry, first-use, beta and
 * internal cases. The values run from 0 to 12 by order.
 */
namespace Soltavex.Ape.Data
{
    enum ApeLicenseState
    {
        EvaluationAndDaysLeft,
        EvaluationAboutToExpire,
        Viewer,
        Licensed,
        LicensedAboutToExpire,
        UnlicensedLicensesAvailable,
        UnlicensedNoLicensesAvailable,
        UnlicensedEvaluationExpired,
        UnlicensedLicenseExpired,
        Undetermined,
        FirstTimeUse,
        Beta,
        Internal
    }
}
