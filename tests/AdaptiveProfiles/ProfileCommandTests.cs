/*
 * Runs each command of the AdaptiveProfiles extension by name in the host, through ProfilesStart,
 * and checks the blocks, profile elements and output it leaves. Tests built on new ProfilesStart()
 * hold no developer licence, while those on ProfilesStart.Licensed() hold a creator licence
 * validated in Creator mode. Added returns the id of the last object a step adds, and Element
 * reads the profile element kept on a block's definition. Run feeds several commands as typed
 * lines with idle passes between them, so blocks made by one command are filed before the next one
 * reads them.
 */
using System;
using System.Linq;
using ApeCommon;
using ApeCommon.Elements.Features;
using ApeCommon.Elements.Features.DrillRow;
using Profiles.Core.Profile;
using Rhino.Commands;
using Rhino.DocObjects;
using Soltavex.Ape;
using Xunit;

namespace Soltavex.Tests.AdaptiveProfiles
{
    /// <summary>The commands of the AdaptiveProfiles extension, run by name from the host with A.P.E. loaded.</summary>
    public class ProfileCommandTests
    {
        /// <summary>
        /// The full set of English names the extension must report; they are compared without
        /// regard to order, so adding or renaming a command there means changing this array too.
        /// </summary>
        static readonly string[] Commands = { "apeExtrudeProfile", "apeCreateProfileSection", "apeAddDrillSet", "ptNewEtoDialog", "apeAddProfileHole",
            "apeChangeProfileSectionName", "apeConvertExtrusionToProfile3D", "apeExtractProfileSection", "apeSubtractSolid", "ptAddHole", "ptAddRow",
            "ptCreateProfileTest", "apeProfileExample" };

        [Fact]
        public void ExtensionIsLoadedWithThePlugInAndItsCommandsRunAsThePlugInsOwn()
        {
            using (var start = new ProfilesStart())
            {
                var extension = Instances.FindPluginExtension(new Guid("7F16CB2C-0203-4749-95D2-73D06AF5541B"));
                Assert.Equal("AdaptiveProfilesExtension", extension.GetType().Name);
                Assert.Equal(Commands.OrderBy(n => n), extension.GetCommands().Select(c => c.EnglishName).OrderBy(n => n));
                // Assert.Same checks identity, not equality: ProfilesStart's constructor registers
                // every extension command with this one plug-in instance.
                Assert.All(extension.GetCommands(), c => Assert.Same(SoltavexApePlugIn.Instance, c.PlugIn));
            }
        }

        [Theory]
        [InlineData("apeExtrudeProfile")]
        [InlineData("apeCreateProfileSection")]
        [InlineData("apeAddProfileHole")]
        [InlineData("apeChangeProfileSectionName")]
        [InlineData("apeExtractProfileSection")]
        [InlineData("apeSubtractSolid")]
        public void DeveloperCommandsStopWithoutADeveloperLicence(string command)
        {
            // No Licensed() here, so only the free start is in force when each of these commands
            // runs.
            using (var start = new ProfilesStart())
            {
                // The rectangle gives the command something to select with "all", so the failure
                // comes from the licence check and not from an empty pick.
                start.Rectangle(20, 10);
                Assert.Equal(Result.Failure, start.Command(command, "all"));
                // TrimEnd drops the trailing line break, so the licence message must be the very
                // last text written.
                Assert.EndsWith("This command needs Developer License to run", start.Output.TrimEnd());
            }
        }

        [Fact]
        public void ExtrudeProfileMakesAProfileFromAClosedCurve()
        {
            using (var start = ProfilesStart.Licensed())
            {
                // Profile draws a 20 by 10 rectangle and extrudes it by 50; an axis length of 50
                // to six places shows the extrusion length became the profile's axis.
                var profile = start.Element<Profile3D>(start.Profile(50));
                Assert.Equal(50, profile.AxisLength, 6);
                Assert.NotNull(profile.ProfileSection);
            }
        }

        [Fact]
        public void CreateProfileSectionMakesANamedSectionFromTheCurvesInItsDialog()
        {
            using (var start = ProfilesStart.Licensed())
            {
                // Answering cancel at the first prompt returns Cancel, before any curve exists to
                // pick.
                Assert.Equal(Result.Cancel, start.Command("apeCreateProfileSection", "cancel"));
                var curve = start.Rectangle(20, 10);
                // the dialog: the name, "Delete input curve(s)", OK
                var block = start.Added(() => Assert.Equal(Result.Success, start.Command("apeCreateProfileSection", "all", "2=Plate", "4", "7")));
                Assert.Contains("== Create Profile Section ==", start.Output);
                Assert.Equal("Plate", start.Element<Profile2D>(block).Name);
                // Answer 4 ticked the delete option, so the rectangle's id no longer resolves in
                // the object table.
                Assert.Null(start.Doc.Objects.FindId(curve));
            }
        }

        [Fact]
        public void ChangeProfileSectionNameRenamesTheSectionAndOnRequestTheProfilesMadeFromIt()
        {
            using (var start = ProfilesStart.Licensed())
            {
                start.Rectangle(20, 10);
                var section = start.Added(() => start.Command("apeCreateProfileSection", "all", "2=Plate", "4", "7"));
                // One Run feeds both commands as typed lines: the section id and length 50 for the
                // extrusion, then the section id, the new name and Yes to the question about
                // profiles made from the section.
                var output = start.Run("apeExtrudeProfile", section.ToString(), "50", "apeChangeProfileSectionName", section.ToString(), "Bar", "Yes");
                Assert.Contains("There are Profile3D elements that use this 2D section.", output);
                // Blocks come back in creation order here: index 0 is the section, index 1 the
                // profile extruded from it.
                var blocks = start.Doc.Objects.OfType<InstanceObject>().ToList();
                Assert.Equal("Bar", start.Element<Profile2D>(blocks[0].Id).Name);
                // The profile's definition name now starts with the new name, which shows the Yes
                // answer renamed the dependent profile as well.
                Assert.StartsWith("Bar", blocks[1].InstanceDefinition.Name);
                // The profile still points at the same section id, so the section was renamed in
                // place and not replaced.
                Assert.Equal(start.Element<Profile2D>(blocks[0].Id).Id, start.Element<Profile3D>(blocks[1].Id).ProfileSection.Id);
            }
        }

        [Fact]
        public void ExtractProfileSectionPlacesTheProfilesSectionWhereTheProfileStands()
        {
            using (var start = ProfilesStart.Licensed())
            {
                var block = start.Profile(50);
                // Move shifts the profile 100 along world X before the section is extracted.
                start.Command("Move", block.ToString(), "0,0,0", "100,0,0");
                start.Run("apeExtractProfileSection", block.ToString());
                var profile = (InstanceObject)start.Doc.Objects.FindId(block);
                // The extracted section is added after the profile, so it is the last block in the
                // table.
                var section = start.Doc.Objects.OfType<InstanceObject>().Last();
                Assert.Equal(start.Element<Profile3D>(block).ProfileSection.Id, start.Element<Profile2D>(section.Id).Id);
                // M03 is the X translation of the instance transform, so at least 100 confirms the
                // move took effect.
                Assert.True(profile.InstanceXform.M03 >= 100);
                // The section gets exactly the profile's transform, which places it where the
                // moved profile stands.
                Assert.Equal(profile.InstanceXform, section.InstanceXform);
            }
        }

        [Fact]
        public void ConvertExtrusionToProfile3DMakesAProfileOfTheExtrusion()
        {
            using (var start = ProfilesStart.Licensed())
            {
                // ExtrudeCrv extrudes the rectangle by 30; Added returns the new extrusion's id.
                var extrusion = start.Added(() => start.Command("ExtrudeCrv", start.Rectangle(20, 10).ToString(), "30"));
                var block = start.Added(() => Assert.Equal(Result.Success, start.Command("apeConvertExtrusionToProfile3D", extrusion.ToString())));
                Assert.Equal(30, start.Element<Profile3D>(block).AxisLength, 6);
                // Without the delete option the source extrusion stays in the document.
                Assert.NotNull(start.Doc.Objects.FindId(extrusion));
                // Cancel at the pick prompt ends the command with Cancel and adds nothing.
                Assert.Equal(Result.Cancel, start.Command("apeConvertExtrusionToProfile3D", "cancel"));
            }
        }

        [Fact]
        public void ConvertExtrusionToProfile3DConvertsEveryExtrusionPicked()
        {
            using (var start = ProfilesStart.Licensed())
            {
                start.Command("ExtrudeCrv", start.Rectangle(20, 10).ToString(), "30");
                start.Command("ExtrudeCrv", start.Rectangle(20, 10).ToString(), "40");
                // Blocks present before the conversion are left out, so only blocks the command
                // made are measured.
                var before = start.Doc.Objects.OfType<InstanceObject>().Select(b => b.Id).ToList();
                Assert.Equal(Result.Success, start.Command("apeConvertExtrusionToProfile3D", "all"));
                var blocks = start.Doc.Objects.OfType<InstanceObject>().Where(b => !before.Contains(b.Id)).ToList();
                // Lengths are rounded to six places and sorted because block order need not follow
                // pick order; 30 and 40 show each extrusion got its own profile.
                Assert.Equal(new[] { 30.0, 40 }, blocks.Select(b => System.Math.Round(start.Element<Profile3D>(b.Id).AxisLength, 6)).OrderBy(l => l));
            }
        }

        [Fact]
        public void ConvertExtrusionToProfile3DDeletesTheExtrusionOnYesAndKeepsTheChoice()
        {
            using (var start = ProfilesStart.Licensed())
            {
                var first = start.Added(() => start.Command("ExtrudeCrv", start.Rectangle(20, 10).ToString(), "30"));
                // DeleteInput=Yes is given as a command option before the pick.
                start.Added(() => start.Command("apeConvertExtrusionToProfile3D", "DeleteInput=Yes", first.ToString()));
                Assert.Null(start.Doc.Objects.FindId(first));
                var second = start.Added(() => start.Command("ExtrudeCrv", start.Rectangle(20, 10).ToString(), "40"));
                // The second run gives no option, yet the extrusion is still deleted, so the Yes
                // chosen in the first run persists for the command.
                start.Added(() => start.Command("apeConvertExtrusionToProfile3D", second.ToString()));
                Assert.Null(start.Doc.Objects.FindId(second));
            }
        }

        [Fact]
        public void SubtractSolidCutsTheProfileWithTheSolidsPicked()
        {
            using (var start = ProfilesStart.Licensed())
            {
                var block = start.Profile(50);
                // The box spans x 2 to 8 and y -5 to 5, overlapping the 20 by 10 rectangle the
                // profile is made from.
                var box = start.Added(() => start.Command("Box", "2,-5,10", "8,5,0", "20"));
                start.Run("apeSubtractSolid", block.ToString(), box.ToString());
                // The cut is recorded as a single GenericCutter feature on the Profile3D.
                Assert.IsType<GenericCutter>(Assert.Single(start.Element<Profile3D>(block).Features));
            }
        }

        [Fact]
        public void AddProfileHoleDrillsHolesAtThePointsPickedOnAFace()
        {
            using (var start = ProfilesStart.Licensed())
            {
                var block = start.Profile(50);
                // the block, a face of it, two points, Enter; the hole dialog is shown while they are picked
                var output = start.Run("apeAddProfileHole", block.ToString(), "all", "10,0,20", "10,0,30", "");
                // The closing trace in the output proves the hole dialog was shown during the
                // pick.
                Assert.Contains("-- closed \"Hole Properties\"", output);
                var holes = start.Element<Profile3D>(block).Features;
                Assert.Equal(2, holes.Count);
                // No answer touches the dialog, so both holes take the diameter 5 they get when it
                // is left alone.
                Assert.All(holes, h => Assert.Equal(5, Assert.IsType<ClearanceHole>(h).Diameter));
            }
        }

        [Fact]
        public void AddProfileHoleWithThePanelOpenTakesTheDialogsDiameterAndLeavesTheHostRunning()
        {
            using (var start = ProfilesStart.Licensed())
            {
                var block = start.Profile(50);
                // the panel shown and left; the hole dialog's diameter (4) set while the points are asked; the host goes on
                var output = start.Run("apeShowPanel", "cancel", "apeAddProfileHole", block.ToString(), "all", ">4=8", "10,0,20", "", "List");
                // The one hole made takes the 8 typed into the dialog, not the default diameter.
                Assert.Equal(8, Assert.IsType<ClearanceHole>(Assert.Single(start.Element<Profile3D>(block).Features)).Diameter);
                Assert.DoesNotContain("exception", output, StringComparison.OrdinalIgnoreCase);
                // List runs after the hole command; its count line shows the host still accepts
                // commands.
                Assert.Contains("2 object(s).", output);
            }
        }

        [Fact]
        public void AddDrillSetAddsASetOfHolesOrARowOfThemAlongACurve()
        {
            using (var start = ProfilesStart.Licensed())
            {
                var block = start.Profile(50);
                var line = start.Added(() => start.Command("Line", "0,0,5", "20,0,5"));
                // Two runs in one Run: the DrillSet option with two picked points, then the
                // DrillRow option along the line.
                var output = start.Run("apeAddDrillSet", block.ToString(), "DrillSet", "all", "5,0,10", "15,0,10", "",
                    "apeAddDrillSet", block.ToString(), "DrillRow", "all", line.ToString(), "");
                Assert.Contains("-- closed \"Row Properties\"", output);
                var features = start.Element<Profile3D>(block).Features;
                // Features keep the order they were added: the set first, then the row.
                Assert.Equal(2, Assert.IsType<DrillSet>(features[0]).DrillCount);
                Assert.Equal(2, Assert.IsType<DrillRow>(features[1]).DrillCount); // 20 long at 40 apart: its two ends
            }
        }

        [Theory]
        [InlineData("ptNewEtoDialog")]
        [InlineData("ptAddHole")]
        [InlineData("ptAddRow")]
        public void PlaceholderCommandsDoNothing(string command)
        {
            using (var start = ProfilesStart.Licensed())
            {
                start.Profile(50);
                // The object count before the command; an equal count after it shows the document
                // neither grew nor shrank.
                int count = start.Doc.Objects.Count();
                Assert.Equal(Result.Success, start.Command(command));
                Assert.Equal(count, start.Doc.Objects.Count());
            }
        }

        [Fact]
        public void CreateProfileTestShowsTheSectionDialogWithoutCurvesAndItsError()
        {
            using (var start = new ProfilesStart())
            {
                // Run without a licence, the command still returns Success; the output holds both
                // the error line and the section dialog's closing trace.
                Assert.Equal(Result.Success, start.Command("ptCreateProfileTest"));
                Assert.Contains("[Error] Object reference not set to an instance of an object", start.Output);
                Assert.Contains("-- closed \"Create Profile Section\"", start.Output);
            }
        }

        [Fact]
        public void ProfileExampleStopsOnItsSampleListOfNoCurves()
        {
            using (var start = new ProfilesStart())
            {
                // Called through the host directly with no typed answers; the result, the failure
                // line in the output and the empty document are all checked.
                Assert.Equal(Result.Failure, start.Start.Host.RunCommand("apeProfileExample"));
                Assert.Contains("Command apeProfileExample failed: System.NullReferenceException", start.Output);
                Assert.Empty(start.Doc.Objects);
            }
        }
    }
}
