/*
 * Type mapper for the 3D profile type; GetNewTypeName yields "Profiles.Core.Profile.Profile3D"
 * from the default TypeName, and assembly names get the same substring replacement.
 */
using ApeCommon.Elements;
using System;

namespace AdaptiveProfiles.TypeMappers
{
    public class Profile3DMapper : ITypeMapper
    {
        public string TypeName { get; set; } = "AdaptiveProfiles.Profile.Profile3D";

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
