/*
 * Tests of the ApeCommon jobs the plug-in rests on, all through one headless RhinoDoc kept in
 * Instances.Doc. The areas covered are block definitions for elements, JSON copies, features that
 * follow transforms, metadata kept on blocks, edit permissions and part files. Doc makes the
 * document on first use and reactivates it afterwards. HoleCutter builds a cutter proxy in that
 * document's units, and Insert places an element as a block and returns the InstanceObject.
 * Because the document is shared, blocks and definitions added by one test stay for the tests
 * after it.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using ApeCommon;
using ApeCommon.Adapters;
using ApeCommon.ApeIO;
using ApeCommon.Data;
using ApeCommon.Data.Tables;
using ApeCommon.Elements;
using ApeCommon.Elements.Features;
using ApeCommon.Elements.Features.ProxyFeatures;
using ApeCommon.Elements.SerializationBinders;
using ApeCommon.MetaData;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;

namespace Soltavex.Tests.ApeCommon
{
    /// <summary>Jobs of 004 ApeCommon that the A.P.E. plug-in rests on, through its own classes.</summary>
    public class ApeCommonTests
    {
        /// <summary>The add-in's document (set once per process, as the plug-in does), made the active one.</summary>
        internal static RhinoDoc Doc()
        {
            // Only the first call creates the document, so every test in the process works in the
            // same one.
            if (Instances.Doc == null)
                Instances.SetDoc(RhinoDoc.CreateHeadless(null));
            // The document is made active on every call, so code reading RhinoDoc.ActiveDoc sees
            // the same document as Instances.Doc.
            RhinoDoc.ActiveDoc = Instances.Doc;
            return Instances.Doc;
        }

        /// <summary>A cutter element (a 5 mm clearance hole, 10 deep) in the document's units.</summary>
        internal static CutterProxy HoleCutter() =>
            new CutterProxy(new ClearanceHole(Plane.WorldXY, 5, 10, false)) { ElementUnitSystem = Doc().ModelUnitSystem };

        static InstanceObject Insert(ElementBase element, Transform xform)
        {
            var doc = Doc();
            // AddToDocument returns the new object's id, which is looked up again here.
            // GetIDefIndex is passed in, and an element already defined reuses its definition, as
            // the assert after the first insert checks.
            return (InstanceObject)doc.Objects.FindId(element.AddToDocument(doc, xform, doc.CreateDefaultAttributes(), ApeDefinitionTable.GetIDefIndex));
        }

        [Fact]
        public void DefinitionsAreStoredFoundAndPlacedAsDocObjects()
        {
            var proxy = HoleCutter();
            var block = Insert(proxy, Transform.Translation(10, 0, 0));

            // The table finds the definition by the element's Id, and its index matches the block
            // that was placed.
            var definition = ApeDefinitionTable.GetFromGeometryID(proxy.Id);
            Assert.Equal(block.InstanceDefinition.Index, definition.InstanceDefinitionIndex);
            Assert.Equal(definition.InstanceDefinitionIndex, ApeDefinitionTable.GetIDefIndex(proxy.Id));
            Assert.StartsWith("*ClearanceHole", block.InstanceDefinition.Name);
            Assert.Equal(proxy.Id, ElementBase.GetFromBlock(block.InstanceDefinition).Id);
            // A second insert of the same element reuses its definition.
            Assert.Equal(definition.InstanceDefinitionIndex, Insert(proxy, Transform.Identity).InstanceDefinition.Index);

            var docObject = new ApeDocObject(definition, block);
            Assert.Same(definition, docObject.Definition);
            // A translation alone keeps the block true to the element's units; the scale by 2
            // below is what gets flagged.
            Assert.False(docObject.WronglyScaled);
            var adapter = Assert.IsType<CutterAdapter>(docObject.UIAdapter);
            Assert.Equal(block.Id, adapter.ReferencedObject.Id);
            Assert.IsType<ClearanceHoleBinder>(Assert.Single(adapter.ControlBinders));
            Assert.IsType<FeatureEditPermissions>(definition.EditPermissions);

            // A block scaled away from the element's units is flagged.
            Assert.True(new ApeDocObject(definition, Insert(proxy, Transform.Scale(Point3d.Origin, 2))).WronglyScaled);
        }

        [Fact]
        public void ElementsCopyThroughJsonWithTheirFeatures()
        {
            var proxy = HoleCutter();
            proxy.Name = "Part";
            proxy.AddFeature(new ClearanceHole(new Plane(new Point3d(0, 0, 3), Vector3d.ZAxis), 2, 4, false));

            var json = proxy.ToJson_NewtonSoft();
            // The JSON names the concrete type with its assembly, and reading it back yields a
            // CutterProxy again.
            Assert.Contains("ApeCommon.Elements.Features.ProxyFeatures.CutterProxy, ApeCommon", json);
            var back = ElementBase.FromJson_NewtonSoft(json);
            var copy = proxy.Copy();
            foreach (var element in new[] { back, copy })
            {
                Assert.IsType<CutterProxy>(element);
                Assert.Equal(proxy.Id, element.Id);
                Assert.Equal("Part", element.Name);
                // In both the read-back and the copied element, the single feature's parent is
                // that element, not the original proxy.
                Assert.Same(element, Assert.Single(element.Features).FeatureParent);
                Assert.Equal(proxy.GetCurrentGeometry()[0].GetBoundingBox(true).Max, element.GetCurrentGeometry()[0].GetBoundingBox(true).Max);
            }
            // Copy keeps the Id, while CopyWithNewID gives a different one.
            Assert.NotEqual(proxy.Id, proxy.CopyWithNewID().Id);

            // Elements stored under the former assembly are read into this one.
            var binder = new ElementBaseSerializationBinder();
            // The binder maps a type name from the former assembly to AccessMode in this one.
            Assert.Equal(typeof(AccessMode), binder.BindToType("Soltavex.Ape.Core", "Soltavex.Ape.Core.Elements.AccessMode"));
        }

        [Fact]
        public void FeaturesFollowTransformsAndRebuildTheirCutters()
        {
            var hole = new ClearanceHole(Plane.WorldXY, 5, 10, false);
            var moved = (ClearanceHole)hole.Copy();
            moved.Transform(Transform.Translation(0, 0, 5));
            Assert.Equal(5, moved.Plane.OriginZ);
            // With diameter 5 the cutter spans -2.5 to 2.5 in X and Y, and after the move its
            // lowest Z is 4.5, half a unit below the moved origin.
            Assert.Equal(new Point3d(-2.5, -2.5, 4.5), moved.CutterBrep.GetBoundingBox(true).Min);
            Assert.Equal(0, hole.Plane.OriginZ);

            moved.Diameter = 8;
            // Setting Diameter rebuilds the cutter: its width across X becomes 8.
            Assert.Equal(8, moved.CutterBrep.GetBoundingBox(true).Diagonal.X, 6);

            var element = HoleCutter();
            element.AddFeature(hole);
            Assert.Same(element, hole.FeatureParent);
            element.RemoveFeature(hole);
            Assert.Empty(element.Features);

            // A zero diameter makes the hole invalid, and so do these countersunk values.
            Assert.False(new ClearanceHole(Plane.WorldXY, 0, 10, false).IsValid);
            Assert.False(new CountersunkHole(Plane.WorldXY, 10, 5, 90, 10, false).IsValid);

            // With depth 0 the stepped hole is invalid; setting Depth to 10 makes it valid and
            // builds its cutter.
            var stepped = new SteppedHole(Plane.WorldXY, 5, 8, 2, 0, false); // no depth yet: no cutter
            Assert.False(stepped.IsValid);
            stepped.Depth = 10;
            Assert.True(stepped.IsValid);
            Assert.NotNull(stepped.CutterBrep);
        }

        [Fact]
        public void MetaDataIsParsedAndKeptOnBlocks()
        {
            // The parser returns the typed value, or null when the text does not parse as that
            // type; for a colour it reads the Color.ToString form shown.
            var count = ApeMetaDataFactory.TryParseMetaData(typeof(int), "Count", "12");
            Assert.True(count.TryGetValue(out int number) && number == 12);
            var colour = ApeMetaDataFactory.TryParseMetaData(typeof(Color), "Colour", "Color [A=255, R=10, G=20, B=30]");
            Assert.True(colour.TryGetValue(out Color c) && c.R == 10 && c.G == 20 && c.B == 30);
            Assert.Null(ApeMetaDataFactory.TryParseMetaData(typeof(int), "Count", "twelve"));
            Assert.Null(ApeMetaDataFactory.TryParseMetaData(typeof(Color), "Colour", "red"));

            var table = new ApeMetaDataTable(new[] { count, colour, ApeMetaDataFactory.TryCreateMetaData(typeof(string), "Maker", "Ape") });
            // TryEdit takes only a value of the entry's type, so the int 13 is accepted and the
            // string "13" is refused. TryUpdateKey then renames Count, so later reads use
            // "Pieces".
            Assert.True(table.TryEdit("Count", 13));
            Assert.False(table.TryEdit("Count", "13"));
            Assert.True(table.TryUpdateKey("Count", "Pieces"));

            var block = Insert(HoleCutter(), Transform.Identity);
            // The table is stored on the block definition, and ReadFrom reads the edited value 13
            // back from there.
            Assert.True(table.AddInformationTo(block.InstanceDefinition));
            Assert.True(ApeMetaDataTable.ReadFrom(block.InstanceDefinition).TryGetValue("Pieces", out int stored) && stored == 13);

            table.MirrorToUserText(block);
            // The block is fetched again by id, so its attributes are read from the document's
            // current object after the user text was written.
            block = (InstanceObject)Doc().Objects.FindId(block.Id);
            Assert.Equal("Ape", block.Attributes.GetUserString("Maker"));
            // The mirrored user strings parse back into typed metadata, with 13 read again as an
            // int.
            var fromText = ApeMetaDataTable.DeserializeFromObjectAttributes(block.Attributes);
            Assert.True(fromText.TryGetValue("Pieces", out int mirrored) && mirrored == 13);
        }

        [Fact]
        public void FeatureElementsMayAlwaysBeEdited()
        {
            // For a feature element, EditAllowed stays true even after it is set to false, and no
            // error messages are reported.
            var definition = new ApeDefinition(HoleCutter(), 0);
            definition.GetPermissions();
            var permissions = definition.EditPermissions;
            permissions.EditAllowed = false;
            Assert.True(permissions.EditAllowed);
            Assert.Empty(permissions.GetErrorMessages());
        }

        [Fact]
        public void PartFilesAreWrittenAndRead()
        {
            var proxy = HoleCutter();
            // The temporary file name is unique, and the finally block deletes it whatever the
            // asserts do.
            var path = Path.Combine(Path.GetTempPath(), "ape-part-" + Guid.NewGuid().ToString("N") + ".ape");
            try
            {
                var file = new ApePartFile(proxy);
                Assert.True(file.Write(path));
                var read = ApePartFile.Read(path);
                Assert.Equal(proxy.Id, read.ElementBase.Id);
                // The part file records the Rhino major version and the core version, and both are
                // read back.
                Assert.Equal(RhinoApp.Version.Major, read.RhinoVersion);
                Assert.Equal(file.CoreVersion, read.CoreVersion);

                // Text that is not valid JSON makes Read return null instead of throwing.
                File.WriteAllText(path, "{ not json");
                Assert.Null(ApePartFile.Read(path));
                // A path that goes on beneath a file cannot be written, so Write returns false.
                Assert.False(file.Write(Path.Combine(path, "missing-folder", "x.ape")));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
