/*
 * Runs the object-naming commands and their panel in the host, then reads back the curves' names
 * and any text dots. WithLineAndCircle starts a host holding a line and then a circle, so names
 * are given in that order. Typed "all" picks every object at the object prompt. Option names typed
 * alone toggle a setting or ask for a value on the next line, and an empty line ends the options.
 */
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Soltavex.Acapulco.Helpers;
using Xunit;

namespace Soltavex.Tests.Acapulco
{
    /// <summary>acNameObjectsNumeric, acNameObjectsAlphabetical, acNameObjectsGetObj and the Name Objects panel, run in the host.</summary>
    public class NamingCommandTests
    {
        /// <summary>
        /// Only curves are read, so the text dots the commands add are not counted as named
        /// objects.
        /// </summary>
        static string[] CurveNames(RhinoDoc doc) => doc.Objects.Where(o => o.ObjectType == ObjectType.Curve).Select(o => o.Attributes.Name).ToArray();
        static string[] DotTexts(RhinoDoc doc) => doc.Objects.Select(o => o.Geometry).OfType<TextDot>().Select(d => d.Text).ToArray();

        static AcapulcoStart WithLineAndCircle()
        {
            var start = AcapulcoStart.Accepted();
            start.Command("Line", "0,0,0", "10,0,0");
            start.Command("Circle", "5,5,0", "2");
            return start;
        }

        [Fact]
        public void NumericNamesThePickedObjectsAndDotsThem()
        {
            using (var s = WithLineAndCircle())
            {
                // Numbering starts at 0 and is padded to the 3 digits asked for. Dots are made
                // without being asked for.
                Assert.Equal(Result.Success, s.Command("acNameObjectsNumeric", "all", "Prefix", "P-", "Digits", "3", ""));
                var doc = s.Host.Document;
                Assert.Equal(new[] { "P-000", "P-001" }, CurveNames(doc));
                Assert.Equal(new[] { "P-000", "P-001" }, DotTexts(doc));
                var dots = doc.Objects.Where(o => o.Geometry is TextDot).ToArray();
                Assert.All(dots, d => Assert.Equal("acNamedObjectsDots", doc.Layers[d.Attributes.LayerIndex].Name));
                // GetGroupList gives null for an ungrouped object, hence the ?.; a single distinct
                // value means every object is in the same one group.
                Assert.Single(doc.Objects.Select(o => o.Attributes.GetGroupList()?.Single()).Distinct()); // named objects and dots share one group
            }
        }

        [Fact]
        public void AlphabeticalNamesThePickedObjects()
        {
            using (var s = WithLineAndCircle())
            {
                // Typing CreateDots toggles dots off. The names count on from AZ like a base-26
                // number, carrying into the first letter to give BA.
                Assert.Equal(Result.Success, s.Command("acNameObjectsAlphabetical", "all", "CreateDots", "StartString", "AZ", "CharCount", "2", ""));
                Assert.Equal(new[] { "AZ", "BA" }, CurveNames(s.Host.Document));
                Assert.Empty(DotTexts(s.Host.Document));
            }
        }

        [Fact]
        public void PickFromGetObjIsNamedByTheNextNamingCommand()
        {
            using (var s = WithLineAndCircle())
            {
                Assert.Equal(Result.Success, s.Command("acNameObjectsGetObj", "all"));
                // The pick stored by acNameObjectsGetObj is used and then emptied; the default is
                // 6 digits from 000000.
                Assert.Equal(Result.Success, s.Command("acNameObjectsNumeric", "")); // no object prompt: the first line ends the options
                Assert.Equal(new[] { "000000", "000001" }, CurveNames(s.Host.Document));
                Assert.Empty(SharedParameters.sharedSelection);
            }
        }

        [Fact]
        public void PanelOpenedByANamingCommandNamesWhatItsButtonPicks()
        {
            using (var s = WithLineAndCircle())
            {
                // The command cancelled at its object prompt; its panel shows when the command line waits.
                // Then named again with a prefix of two words (3) and named objects not skipped (18).
                s.Type("acNameObjectsNumeric", "cancel", "20", "all", "3=Wall Prefix", "18", "20", "all", "cancel", "Exit").Run();
                Assert.Contains("== Acapulco Name Objects ==", s.Output.ToString());
                Assert.Equal(new[] { "000000", "000001" }, DotTexts(s.Host.Document).Take(2)); // the first naming's dots
                // The counter carries on at 2 after the first naming, and with skipping turned off
                // the already-named curves get the prefixed names.
                Assert.Equal(new[] { "Wall Prefix000002", "Wall Prefix000003" }, CurveNames(s.Host.Document));
            }
        }

        [Fact]
        public void NamedObjectsAreSkipped()
        {
            using (var s = AcapulcoStart.Accepted())
            {
                s.Command("Line", "0,0,0", "10,0,0");
                var id = s.Host.Document.Objects.Single().Id.ToString();
                s.Command("acNameObjectsNumeric", id, "");
                // The second run finds the line already named and skips it, so neither its name
                // nor its dot changes.
                s.Command("acNameObjectsNumeric", id, "");
                Assert.Equal(new[] { "000000" }, CurveNames(s.Host.Document));
                Assert.Equal(new[] { "000000" }, DotTexts(s.Host.Document));
            }
        }

        [Fact]
        public void AppendKeepsTheOldNameAndLockTurnsHideOff()
        {
            using (var s = AcapulcoStart.Accepted())
            {
                s.Command("Line", "0,0,0", "10,0,0");
                var id = s.Host.Document.Objects.Single().Id;
                // CreateDots here turns the dots off for this run.
                s.Command("acNameObjectsNumeric", id.ToString(), "CreateDots", "");
                // IgnoreNamed turns skipping off so the named line is renamed; Append joins old
                // and new names with "_".
                s.Command("acNameObjectsNumeric", id.ToString(), "IgnoreNamed", "Append", "HideObj", "LockObj", "");
                var line = s.Host.Document.Objects.FindId(id);
                Assert.Equal("000000_000001", line.Attributes.Name);
                Assert.True(line.IsLocked);
                Assert.False(line.IsHidden);
            }
        }

        [Fact]
        public void EscapeAtTheOptionsLeavesTheObjectsAsTheyWere()
        {
            using (var s = WithLineAndCircle())
            {
                // Cancelling at the options, after the pick and a prefix, names nothing and adds
                // no dots.
                Assert.Equal(Result.Cancel, s.Command("acNameObjectsNumeric", "all", "Prefix", "P-", "cancel"));
                Assert.Equal(Result.Cancel, s.Command("acNameObjectsAlphabetical", "all", "StartString", "Q", "cancel"));
                Assert.Equal(new string[] { null, null }, CurveNames(s.Host.Document));
                Assert.Empty(DotTexts(s.Host.Document));
            }
        }

        [Fact]
        public void StartStringWithOtherThanCapitalsFallsBackToTheDefault()
        {
            using (var s = WithLineAndCircle())
            {
                s.Command("acNameObjectsAlphabetical", "all", "StartString", "a1", "");
                Assert.Contains("Please Only Use UpperCase Letters for A-Z option.", s.Output.ToString());
                // After "a1" is rejected, names start from the six-letter default AAAAAA.
                Assert.Equal(new[] { "AAAAAA", "AAAAAB" }, CurveNames(s.Host.Document));
            }
        }
    }
}
