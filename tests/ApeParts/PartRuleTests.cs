using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using ApeCommon.Data.Tables;
using Newtonsoft.Json;
using Soltavex.Ape;
using Soltavex.Ape.FileManagement;
using Xunit;

namespace Soltavex.Tests.ApeParts
{
    /// <summary>The rules the part commands rest on: pre-import options, import settings, edit permissions.</summary>
    public class PartRuleTests
    {
        [Fact]
        public void InsertKeepsTheInputsTypedBeforeAFailureAndItsTogglesOnlyAfterAnInsert()
        {
            using (var s = PartsSession.Licensed())
            {
                s.Define();
                var unknown = Guid.NewGuid();
                var output = s.Type(
                    "apeInsert", "EditParameters", "Ring", "0,0,0", "cancel",               // the first input cancelled
                    "apeInsert", "EditParameters", "Ring", "0,0,0", "5", unknown.ToString(), // the second names no object
                    "apeInsert", "cancel").Split(new[] { "Command: " }, StringSplitOptions.None);
                // nothing placed and the toggle not kept after the cancel
                Assert.StartsWith("Name of block ( EditParameters=No", output[2]);
                // the radius typed before the failure is kept: the part is placed with it
                Assert.Contains($"Object with Id {unknown} not found in document", output[2]);
                var block = Assert.Single(PartCommandTests.Blocks(s));
                Assert.Equal(5.0, ((Soltavex.Ape.Core.Elements.Hopper.GHElement)PartCommandTests.ElementOf(block)).Inputs[0].Value);
                Assert.StartsWith("Name of block ( EditParameters=Yes", output[3]);
            }
        }

        [Fact]
        public void ImportSettingsAreWrittenAtOnceAndReadByName()
        {
            var file = Path.Combine(SoltavexApePlugIn.AppDataFolder, "ImportSettings.json");
            bool edit = ApeImportSettings.EditParamsOnInsert, dontShow = ApeImportSettings.DontShowDialogOnImport;
            try
            {
                ApeImportSettings.EditParamsOnInsert = !edit;
                Assert.Equal(!edit, Values(File.ReadAllText(file)).edit);
                // a key missing reads as false, an unknown one is passed over
                Assert.Equal((false, true), Values("{ \"_dontShowDialogOnImport\": true, \"other\": 1 }"));
            }
            finally
            {
                ApeImportSettings.EditParamsOnInsert = edit;
                ApeImportSettings.DontShowDialogOnImport = dontShow;
            }
        }

        static (bool edit, bool dontShow) Values(string json)
        {
            var info = new SerializationInfo(typeof(ApeImportSettings), new FormatterConverter());
            JsonConvert.DeserializeObject<ApeImportSettings>(json).GetObjectData(info, default);
            return (info.GetBoolean("_editParamsOnInsert"), info.GetBoolean("_dontShowDialogOnImport"));
        }

        [Fact]
        public void BlocksWithMoreThanOneInputAreEditedOnlyWithALicenceOrFreeAccess()
        {
            // free mode: the panel's adapter reads the permissions; the part is not edited, nor given free access
            using (var s = new PartsSession())
            {
                var block = s.Place(s.Define(), 0);
                s.Type("List");
                var part = ApeObjectTable.GetFromBlockId(block.Id);
                Assert.NotNull(part.UIAdapter);
                Assert.False(part.Definition.EditPermissions.EditAllowed);
                Assert.False(part.Definition.ElementBase.MakeAccessFree(SoltavexApePlugIn.Instance));
                s.Type("apeEditBlocks", block.Id.ToString(), "");
                Assert.DoesNotContain(s.Doc.Objects, o => o.Attributes.Name == "Edit Circle");
            }
            using (var s = PartsSession.Licensed())
            {
                var block = s.Place(s.Define(), 0);
                s.Type("List");
                var part = ApeObjectTable.GetFromBlockId(block.Id);
                Assert.NotNull(part.UIAdapter);
                Assert.True(part.Definition.EditPermissions.EditAllowed);
            }
        }
    }
}
