/*
 * Abstract build settings that a plug-in supplies. UpdateManager reads these settings to work out
 * expiry, the warning window and the latest published version. An ExpirationDays value of -1
 * disables expiry.
 */
namespace Soltavex.Ape.CommonUtils
{
    using System;

    public abstract class VersionConfig
    {
        public abstract int ExpirationDays { get; }
        public abstract int WarningLV1Days { get; }
        public abstract int WarningLV2Days { get; }
        public abstract DateTime CreationDate { get; }
        public abstract string Version { get; }
        public abstract string PlugInName { get; }
        public abstract string LatestVersionUrl { get; }
        public abstract bool IsBeta { get; }
    }
}
