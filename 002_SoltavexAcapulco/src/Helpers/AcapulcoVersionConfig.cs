/*
 * Supplies this plug-in's values to the shared VersionConfig. It reports the running plug-in's
 * name and shortened version, a 365-day expiry with two warning thresholds, a fixed creation date
 * and where to check for the latest release. One instance is created on first access to Instance
 * and then reused.
 */
using System;
using Rhino;
using Soltavex.Acapulco.Commands;
using Soltavex.CommonUtils;
using static Soltavex.CommonUtils.VersionConfig;

namespace Soltavex.Acapulco.Helpers
{
    public class AcapulcoVersionConfig : VersionConfig
    {
        private static AcapulcoVersionConfig acapulcoLicenseConfig;

        public override int ExpirationDays { get; }

        public override int WarningLV1Days { get; }

        public override int WarningLV2Days { get; }

        public override DateTime CreationDate { get; }

        public override string Version { get; }

        public override string LatestVersionUrl { get; }


        public override string PlugInName { get; }

        private AcapulcoVersionConfig() 
        {
            PlugInName = AcapulcoPlugIn.Instance.Name;
            Version = AcapulcoPlugIn.Instance.Version;
            Version = Version.Substring(0, Version.LastIndexOf('.'));
            ExpirationDays = 365;
            WarningLV1Days = 350;
            // This uses integer division: (365 − 350) / 2 = 7, plus 2 gives 9.
            WarningLV2Days = ((ExpirationDays - WarningLV1Days) / 2) + 2;
            CreationDate = new DateTime(2022, 08, 15);
            LatestVersionUrl = "https://releases.vendor.example/latest.json";
    }

        /// <summary>
        /// The instance is created on first access; new hides the base class's Instance when
        /// accessed through this type.
        /// </summary>
        public static new AcapulcoVersionConfig Instance => acapulcoLicenseConfig ?? (acapulcoLicenseConfig = new AcapulcoVersionConfig());
    }
}
