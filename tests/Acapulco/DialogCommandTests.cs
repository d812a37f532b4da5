/*
 * Runs four Acapulco commands inside the test host and checks what each leaves behind: values
 * saved to the plug-in settings, text in the command output, or objects in the document. Each test
 * opens its own accepted start in a using block. Dialog answers are passed as control numbers,
 * some with a value after an equals sign.
 */
using System;
using System.IO;
using System.Linq;
using Rhino.Commands;
using Rhino.Geometry;
using Soltavex.Acapulco;
using Xunit;

namespace Soltavex.Tests.Acapulco
{
    /// <summary>acSettings (SettingsDialog), acAboutAcapulco (ShowLicenseTxt), acLog and acTest, run in the host.</summary>
    public class DialogCommandTests
    {
        [Fact]
        public void SettingsAreSavedFromTheDialog()
        {
            using (var s = AcapulcoStart.Accepted())
            {
                // 4 language, 5 updates, 7 usage statistics, 8 Save
                Assert.Equal(Result.Success, s.Command("acSettings", "4=German", "5", "7", "8"));
                // The values are read back from the plug-in settings after the command returns, so
                // they show what the dialog's Save wrote.
                var settings = AcapulcoPlugIn.Instance.Settings;
                Assert.Equal("German", settings.GetString("PrefLanguage"));
                Assert.True(settings.GetBool("CheckForUpdates"));
                // No answer names the error-report control, so this false is the value it keeps
                // when left alone.
                Assert.False(settings.GetBool("ReportErrors"));
                Assert.True(settings.GetBool("DataCollection"));
            }
        }

        [Fact]
        public void AboutShowsTheVersionAndSavesOneChoiceForUpdatesAndStatistics()
        {
            using (var s = AcapulcoStart.Accepted())
            {
                // 4 the update and statistics box, 13 Save
                Assert.Equal(Result.Success, s.Command("acAboutAcapulco", "4", "13"));
                Assert.Contains("Acapulco Version: 1.0.0", s.Output.ToString());
                // The single box answered as 4 sets both keys, so both read true.
                Assert.True(AcapulcoPlugIn.Instance.Settings.GetBool("CheckForUpdates"));
                Assert.True(AcapulcoPlugIn.Instance.Settings.GetBool("DataCollection"));
            }
        }

        [Fact]
        public void LogWithoutThisMonthsFileSaysSo()
        {
            using (var s = AcapulcoStart.Accepted())
            {
                var config = Path.Combine(s.SettingsFolder, "config"); // the application-data folder Mono reads
                // Pointing this at a folder under the test's settings folder, where no log has
                // been written, leads to the missing-file message.
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
                try
                {
                    Assert.Equal(Result.Success, s.Command("acLog"));
                }
                finally
                {
                    // Cleared in finally, even if the command throws, because the variable is
                    // process-wide and would redirect the application-data folder of later tests.
                    Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
                }
                Assert.Contains("File does not exist!", s.Output.ToString());
            }
        }

        [Fact]
        public void TestModelAddsACurveASurfaceAndAGroupedMeshCube()
        {
            using (var s = AcapulcoStart.Accepted())
            {
                Assert.Equal(Result.Success, s.Command("acTest"));
                var geometry = s.Host.Document.Objects.Select(o => o.Geometry).ToArray();
                Assert.Single(geometry.OfType<NurbsCurve>());
                Assert.Equal(1, geometry.OfType<Brep>().Single().Faces.Count); // a surface is kept as a one-face brep
                var faces = s.Host.Document.Objects.Where(o => o.Geometry is Mesh).ToArray();
                // The cube is stored as six separate mesh objects, one per face.
                Assert.Equal(6, faces.Length);
                // Single fails if a face sits in no group or in several; Distinct then leaves one
                // id, so all six share one group.
                Assert.Single(faces.Select(f => f.Attributes.GetGroupList().Single()).Distinct());
                // Each of the six faces carries its own colour.
                Assert.Equal(6, faces.Select(f => f.Attributes.ObjectColor).Distinct().Count());
            }
        }
    }
}
