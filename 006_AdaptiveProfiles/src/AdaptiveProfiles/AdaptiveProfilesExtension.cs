/*
 * Plugin extension with a fixed ID whose license check depends only on today's date.
 */
using ApeCommon.Elements;
using System;

namespace AdaptiveProfiles
{
    public class AdaptiveProfilesExtension : ApeCommon.PluginExtension
    {
        public override Guid Id { get => new Guid("7F16CB2C-0203-4749-95D2-73D06AF5541B"); }
        public override bool GetLicense()
        {
            DateTime trialEndDate = new DateTime(2023, 7, 31);
            // Compare returns zero or less on or before the end date, so the last day still
            // passes.
            if(DateTime.Compare(DateTime.Today, trialEndDate) <= 0)
            {
                return true;
            }

            return false;
        }
    }
}
