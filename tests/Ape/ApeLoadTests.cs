/*
 * Starts the host with the plug-in and checks what loading leaves behind. With the agreement
 * accepted, the plug-in loads in free mode, registers its options page and shares its instance
 * through Instances. An extension whose licence check fails still lists its commands, but the host
 * treats them as unknown. A declined agreement stops the load and stores no agreement.
 */
using System;
using System.Linq;
using ApeCommon;
using Rhino.Commands;
using Rhino.PlugIns;
using Soltavex.Ape;
using Xunit;

namespace Soltavex.Tests.Ape
{
    /// <summary>Loading SoltavexApePlugIn in the host: the agreement, the running mode, the panel and the options page.</summary>
    public class ApeLoadTests
    {
        [Fact]
        public void AcceptedAgreementLoadsThePlugInInFreeMode()
        {
            using (var start = ApeStart.Accepted())
            {
                var output = start.Output.ToString();
                // The host output is passed as the failure message, so a failed load shows what
                // was printed.
                Assert.True(start.Loaded, output);
                Assert.Contains("Select mode", output);
                Assert.Contains("The plug-in is running in viewer mode.", output);
                Assert.Contains("Days left to register: 30", output);
                Assert.Contains("Loaded Adaptive Parts Environment plug-in", output);
                var plugIn = SoltavexApePlugIn.Instance;
                Assert.Same(plugIn, Instances.SoltavexApePlugin);
                Assert.True(plugIn.Settings.GetBool("Agreed"));
                Assert.Equal(FeatureBundle.NoLicense, plugIn.GetFeatureBundle());
                Assert.Contains(PlugIn.GetOptionsDialogPages(), page => page.EnglishPageTitle == "AdaptiveParts");
            }
        }

        [Fact]
        public void AnExtensionWhoseOwnLicenceEndedGetsNoCommand()
        {
            using (var start = ApeStart.Accepted())
            {
                var extension = Instances.FindPluginExtension(new Guid("7F16CB2C-0203-4749-95D2-73D06AF5541B"));
                Assert.False(extension.GetLicense()); // AdaptiveProfiles: its trial ended on 31 July 2023
                Assert.NotEmpty(extension.GetCommands());
                // The extension still lists its commands, yet the host answers UnknownCommand when
                // one of them is run.
                Assert.Equal(Result.UnknownCommand, start.Command("apeExtrudeProfile"));
                Assert.Contains("Unknown command: apeExtrudeProfile", start.Output.ToString());
            }
        }

        [Fact]
        public void DeclinedAgreementStopsTheLoad()
        {
            using (var start = new ApeStart().Load("6"))
            {
                Assert.False(start.Loaded);
                Assert.Contains("Plugin will not load", start.Output.ToString());
                // The false default makes a missing Agreed setting read as not agreed.
                Assert.False(SoltavexApePlugIn.Instance.Settings.GetBool("Agreed", false));
            }
        }
    }
}
