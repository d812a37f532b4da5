/*
 * License tiers with display text in Description attributes. NoLicense, shown as "Free", is 0 and
 * so is the default.
 */
using System.ComponentModel;

namespace Soltavex.Ape
{
    public enum LicenseMode
    {
        [Description("Free")] NoLicense,
        [Description("Beta")] Beta,
        [Description("Trial")] Trial,
        [Description("Designer")] Designer,
        [Description("Creator")] Creator,
        [Description("Corporate")] Corporate,
        [Description("Educational")] Educational,
        [Description("Internal")] Internal
    }
}
