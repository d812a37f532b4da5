/*
 * Sets the registration state from whether the user is registered and from how many days have
 * passed since the plug-in install date. Those days are compared against the registerless limit
 * and the reminder threshold.
 */
using Soltavex.Ape.Helpers;
using System;

namespace Soltavex.Ape.Data
{
    internal static class ApeRegistrationStateChecker
    {
        internal static ApeRegistrationState CheckRegistrationState()
        {
            var err = SoltavexApePlugIn.registerless_Maxruntime;
            var reminder = SoltavexApePlugIn.reminder_Register;
            var rs = ApeRegistrationState.UnregisteredNoDaysLeft;
            var reg = ApeUserInfo.Instance.IsRegistered;

            var d = DateTime.Today - VersionManager.GetPluginInstallDate();
            // A future install date is treated as day zero.
            if (d.TotalDays < 0)
                d = TimeSpan.Zero;

            // With, say, a reminder of 10 and a limit of 30, day 9 gives DaysLeft, days 10 to 30
            // give RemindRegister and day 31 gives NoDaysLeft.
            if (reg)
                rs = ApeRegistrationState.Registered;
            else if (d.TotalDays > err)
                rs = ApeRegistrationState.UnregisteredNoDaysLeft;
            else if (d.TotalDays >= reminder)
                rs = ApeRegistrationState.UnregisteredRemindRegister;
            else if (d.TotalDays < reminder)
                rs = ApeRegistrationState.UnregisteredDaysLeft;

            return rs;
        }
    }
}
