using System;

namespace ApeCommon
{
    /// <summary>
    /// Licensing queries that a plugin host answers.
    /// </summary>
    public interface ISoltavexPlugin
    {
        bool CanPermitFreeAccessElementBase();
        Guid GetId();
        FeatureBundle GetFeatureBundle();
        bool HasDeveloperLicense();
    }

    /// <summary>
    /// Licence tiers, declared from Free upwards; Ape, ApeBasic, AssembleInBeta, Expert and Standard
    /// are the bundles that the profile edit permissions name, NoLicense, Basic, Full and FullExtended
    /// those that the A.P.E. plug-in's licence modes give.
    /// </summary>
    public enum FeatureBundle
    {
        Free,
        Designer,
        Creator,
        Corporate,
        Ape,
        ApeBasic,
        AssembleInBeta,
        Expert,
        Standard,
        NoLicense,
        Basic,
        Full,
        FullExtended
    }
}
