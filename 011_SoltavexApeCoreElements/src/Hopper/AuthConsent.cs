/*
 * Sets Passed to true only when the plugin permits free access and the caller passes true; nothing
 * shown ever sets it back to false.
 */
using ApeCommon;
using System;

namespace Soltavex.Ape.Core.Elements.Hopper
{
    [Serializable]
    public class AuthConsent
    {
        public bool Passed { get; private set; } = false;

        public void CheckAuthentication(ISoltavexPlugin soltavexPlugin, bool pass)
        {
            if (soltavexPlugin.CanPermitFreeAccessElementBase() && pass)
            {
                Passed = true;
            }
        }
    }
}
