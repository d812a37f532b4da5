using ApeCommon;
using ApeCommon.Elements;
using static ApeCommon.Instances;
using ApeCommon.Permission;
using GH_IO.Serialization;
using Soltavex.Ape.Core.Elements.Hopper;
using Rhino;
using System;
using System.Collections.Generic;

namespace Soltavex.Ape.Permission
{
    /// <summary>
    /// Decides EditAllowed for one element from its inputs, structure, sign-in state, free-access
    /// expiry and the installed feature bundle.
    /// </summary>
    public class GHElementEditPermissions : EditPermissions<GHElement>
    {
        public bool HasMoreThanOneInput { get; private set; }
        public bool HasClusters { get; private set; }
        public bool HasMoreThan60Components { get; private set; }
        public bool HasScriptComponents { get; private set; }
        public bool HasThirdPartyComponents { get; private set; }
        public string ValidFor { get; private set; }
        public bool Expired { get; private set; }

        public GHElementEditPermissions(GHElement gHElement) : base(gHElement) { }

        protected override void Analyze(GHElement gHElement)
        {
            this.HasMoreThanOneInput = gHElement.Inputs.Count > 1;
            this.HasClusters = gHElement.GetClusterCount() > 0;
            this.HasMoreThan60Components = gHElement.GetTopLevelObjectCountInDocument() > 60;
            this.HasScriptComponents = gHElement.HasScriptComponents;
            this.HasThirdPartyComponents = gHElement.HasThirdPartyComponents;
            Unauthorized = !gHElement.IsAuthenticated();
            // DateTime.MinValue marks an element with no expiry, so it never counts as expired and
            // shows "Unlimited".
            if (gHElement.FreeAccessExpiry == DateTime.MinValue)
            {
                Expired = false;
                ValidFor = "Unlimited";
            }
            else if (gHElement.FreeAccessExpiry < DateTime.Now)
            {
                Expired = true;
                ValidFor = "0 days";
            }
            else
            {
                Expired = false;
                // Rounded to whole days: 2.6 days left shows "3 days", 0.4 days left shows "0
                // days" while still not expired.
                var days = Math.Round((gHElement.FreeAccessExpiry - DateTime.Now).TotalDays);
                ValidFor = $"{days} days";
            }

            var featureBundle = SoltavexApePlugin.GetFeatureBundle();

            // Sign-in is checked first, so an unauthenticated user is refused even with a company
            // or teaching bundle.
            if (Unauthorized)
            {
                EditAllowed = false;
                return;
            }

            // Complimentary access overrides the complexity limits only until the expiry passes.
            if (gHElement.AccessMode == AccessMode.All && !Expired)
            {
                EditAllowed = true;
                return;
            }
            if (featureBundle == FeatureBundle.Corporate || featureBundle == FeatureBundle.Creator)
            {
                EditAllowed = true;
                return;
            }

            // Remaining tiers may edit only simple scripts: at most one input, no clusters, at
            // most 60 top-level objects, no script or third-party components, and not expired.
            EditAllowed = !HasMoreThanOneInput && !HasClusters && !HasMoreThan60Components && !this.HasScriptComponents && !this.HasThirdPartyComponents && !Expired && !Unauthorized;
        }

        public override List<string> GetErrorMessages()
        {
            List<string> errors = new List<string>();
            return errors;
        }
    }
}
