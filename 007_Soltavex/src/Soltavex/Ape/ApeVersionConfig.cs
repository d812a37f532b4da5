/*
 * Supplies the plug-in's version and licensing timings through a lazily created singleton based on
 * VersionConfig. The private constructor reads the name and version from the plug-in instance and
 * decides beta status from the version string. It then sets the evaluation, expiry and warning day
 * counts from that status. Only EvaluationPeriod can change afterwards, through
 * SetEvaluationPeriod.
 */
using Soltavex.Ape.CommonUtils;
using Rhino.PlugIns;
using System;

namespace Soltavex.Ape
{
    public class ApeVersionConfig : VersionConfig
    {
        private ApeVersionConfig()
        {
            PlugInName = SoltavexApePlugIn.Instance.Name;
            Version = SoltavexApePlugIn.Instance.Version;
            // IsBeta is true only when the last character of the version string is '2'.
            IsBeta = Version.ToCharArray()[Version.Length - 1] == '2';

            if (IsBeta)
            {
                EvaluationPeriod = 5;
                ExpirationDays = 30;
            }
            else
            {
                EvaluationPeriod = 0;
                ExpirationDays = -1;
            }

            WarningLV1Days = 25;
            // This uses integer division: a beta gives (30 - 25) / 2 + 2 = 4, and a non-beta gives
            // (-1 - 25) / 2 + 2 = -11.
            WarningLV2Days = (ExpirationDays - WarningLV1Days) / 2 + 2;

            CreationDate = new DateTime(2022, 11, 15);

            // The update server, read from the plug-in settings: on this machine unless set otherwise.
            LatestVersionUrl = SoltavexApePlugIn.Instance.Settings.GetString("LatestVersionUrl", "http://localhost:5080/latest.json");
        }

        private static ApeVersionConfig apeVersionConfig;

        public static ApeVersionConfig Instance
        {
            get
            {
                // The object is built on the first read, and the same object is returned on every
                // later read.
                return apeVersionConfig ?? (apeVersionConfig = new ApeVersionConfig());
            }
        }

        internal void SetEvaluationPeriod(int days)
        {
            EvaluationPeriod = days;
        }
        public override string PlugInName { get; }
        public override int ExpirationDays { get; }
        public override int WarningLV1Days { get; }
        public override int WarningLV2Days { get; }
        public override DateTime CreationDate { get; }
        public override string Version { get; }
        public override bool IsBeta { get; }
        public int EvaluationPeriod { get; private set; }
        public override string LatestVersionUrl { get; }
    }
}
