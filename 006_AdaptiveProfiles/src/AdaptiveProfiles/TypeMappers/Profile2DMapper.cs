/*
 * Type mapper that renames the stored 2D profile type by replacing every "AdaptiveProfiles" with
 * "Profiles.Core", so "AdaptiveProfiles.Profile.Profile2D" becomes
 * "Profiles.Core.Profile.Profile2D"; assembly names get the same replacement.
 */
using ApeCommon.Elements;
using System;

namespace AdaptiveProfiles.TypeMappers
{
    public class Profile2DMapper : ITypeMapper
    {
        public string TypeName { get; set; } = "AdaptiveProfiles.Profile.Profile2D";

        public string GetNewAssemblyName(string assemblyName)
        {
            return assemblyName.Replace("AdaptiveProfiles", "Profiles.Core");
        }

        public string GetNewTypeName()
        {
            return TypeName.Replace("AdaptiveProfiles", "Profiles.Core");
        }
    }
}
