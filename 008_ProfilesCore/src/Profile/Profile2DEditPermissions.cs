/*
 * Decides whether a Profile2D may be edited from the feature bundle the plugin reports, not from
 * the profile itself: EditAllowed is true for the Ape, ApeBasic and AssembleInBeta bundles and
 * false for any other.
 */
using ApeCommon;
using static ApeCommon.Instances;
using ApeCommon.Permission;
using System.Collections.Generic;

namespace Profiles.Core.Profile
{
    public class Profile2DEditPermissions : EditPermissions<Profile2D>
    {
        public Profile2DEditPermissions(Profile2D t) : base(t)
        {
        }

        protected override void Analyze(Profile2D t)
        {
            FeatureBundle bundle = SoltavexApePlugin.GetFeatureBundle();
            EditAllowed =
                bundle == FeatureBundle.Ape ||
                bundle == FeatureBundle.ApeBasic ||
                bundle == FeatureBundle.AssembleInBeta;
        }

        public override List<string> GetErrorMessages()
        {
            return base.GetErrorMessages();
        }
    }
}
