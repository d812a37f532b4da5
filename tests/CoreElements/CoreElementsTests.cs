/*
 * Builds A.P.E. elements from the shared Grasshopper test definition and checks how their inputs,
 * panel binders and spark outputs behave. Element gives a trusted element on the world XY plane in
 * the document's units, Insert places it as a block, and Radius solves the element and reads the
 * circle it produces. Most cases write values through inputs or binders, then read the effect back
 * from solved geometry, a stored copy, or files written to a fresh temp folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ApeCommon.Adapters;
using ApeCommon.Data.Tables;
using ApeCommon.Elements;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Soltavex.Ape.Core.Elements.Hopper;
using Soltavex.Ape.Core.Elements.Hopper.Inputs;
using Soltavex.Ape.Core.Elements.Hopper.Inputs.Custom;
using Soltavex.Ape.Core.Elements.Hopper.Inputs.Params;
using Soltavex.Ape.Core.Elements.Hopper.Inputs.Special;
using Soltavex.Ape.Core.Elements.Trigger;
using Soltavex.Ape.Core.Elements.UIAdapters;
using Soltavex.Tests.ApeCommon;
using Xunit;

namespace Soltavex.Tests.CoreElements
{
    /// <summary>Jobs of 011 (Soltavex.Ape.Core): a Grasshopper definition as an A.P.E. element, its panel binders, its sparks.</summary>
    public class CoreElementsTests
    {
        static double Radius(GHElement element)
        {
            // This expects the solved block geometry to be exactly one arc curve; Single throws
            // otherwise.
            element.GetGeometryForBlock(ApeCommonTests.Doc(), out var geometry, out _);
            return ((ArcCurve)geometry.Single()).Radius;
        }

        /// <summary>The element as the output component makes it from its definition.</summary>
        static GHElement Element(bool withSpark = false)
        {
            var element = GHElement.Create(Definition.Make(withSpark));
            // Trusting here keeps the script warning out of the way;
            // ScriptComponentsHideTheInputsUntilAccepted shows the untrusted case.
            element.TrustScriptComponents();
            element.BaseBlockPlane = Plane.WorldXY;
            element.ElementUnitSystem = ApeCommonTests.Doc().ModelUnitSystem;
            return element;
        }

        static InstanceObject Insert(GHElement element, Transform xform)
        {
            var doc = ApeCommonTests.Doc();
            // AddToDocument returns the new object's id, which is looked up and cast to the block
            // instance.
            return (InstanceObject)doc.Objects.FindId(element.AddToDocument(doc, xform, doc.CreateDefaultAttributes(), ApeDefinitionTable.GetIDefIndex));
        }

        static string TempDir()
        {
            var dir = Path.Combine(Path.GetTempPath(), "ape-core-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void InputsWrittenToAStoredDefinitionReachItsSolvedGeometryAndStayWithACopy()
        {
            var element = Element();
            Assert.Equal(new[] { "Radius", "Profile" }, element.Inputs.Select(i => i.Name));
            Assert.IsType<GHSliderInput>(element.Inputs[0]);
            Assert.IsType<GHCircleParamInput>(element.Inputs[1]);
            Assert.Equal(2.0, element.Inputs[0].Value);
            // The solved radius follows the Profile circle, not the slider: it is 1 here while the
            // slider reads 2, and it becomes 5 and 3 in the later cases.
            Assert.Equal(1, Radius(element), 6);

            // Read back from its block, as the plug-in finds it, and loaded before it is edited.
            var stored = (GHElement)ElementBase.GetFromBlock(Insert(element, Transform.Identity).InstanceDefinition);
            stored.Load();
            stored.Inputs[1].Value = new List<Circle> { new Circle(5) };
            stored.Inputs[0].Value = 7.0;
            Assert.Equal(5, Radius(stored), 6);

            var copy = (GHElement)stored.Copy();
            Assert.Equal(7.0, copy.Inputs[0].Value);
            Assert.Equal(5, ((GHCircleParamInput)copy.Inputs[1]).ParamValue.Single().Radius, 6);
            Assert.Equal(5, Radius(copy), 6);
        }

        [Fact]
        public void AGeometryInputMovedTwiceIsPlacedFromItsOwnGeometryEachTime()
        {
            var param = new Param_Curve { NickName = "Path" };
            param.SetPersistentData(new GH_Curve(new LineCurve(new Point3d(0, 0, 0), new Point3d(1, 0, 0))));
            var input = new GHCurveParamInput(param);

            // Each transform is applied to the input's original geometry, not to the last result:
            // two moves of 10 leave the start at 10, not 20, and Identity brings it back to the
            // origin.
            input.ApplyTransform(Transform.Translation(10, 0, 0));
            input.ApplyTransform(Transform.Translation(10, 0, 0));
            Assert.Equal(new Point3d(10, 0, 0), input.ParamValue.Single().PointAtStart);
            input.ApplyTransform(Transform.Identity);
            Assert.Equal(new Point3d(0, 0, 0), input.ParamValue.Single().PointAtStart);
        }

        [Fact]
        public void PanelBindersOfAPlacedBlockWriteBackInTheDefinitionsSpace()
        {
            var element = Element();
            var block = Insert(element, Transform.Translation(10, 0, 0));
            var adapter = (GHElementAdapter)element.CreateAdapter(ApeCommonTests.Doc(), block.Id);

            var slider = Assert.IsType<SliderBinder>(adapter.ControlBinders[0]);
            var profile = Assert.IsType<CirclePickerBinder>(adapter.ControlBinders[1]);
            Assert.Equal(2, slider.Value);
            // The picker shows the circle where the block puts it, and writes it back in the block's space.
            Assert.Equal(new Point3d(10, 0, 0), profile.Value.Single().Center);
            // Worked example: a centre at 12 in world space, with the block moved by 10, is stored
            // as 2 in the definition, as checked below.
            profile.Value = new List<Circle> { new Circle(new Point3d(12, 0, 0), 3) };
            slider.Value = 12;
            // Binder edits alone do not ask for regeneration; Update is what pushes them into the
            // element.
            Assert.False(adapter.NeedsRegeneration());
            adapter.Update();

            Assert.Equal(10.0, element.Inputs[0].Value); // clamped to the slider's maximum
            var circle = ((GHCircleParamInput)element.Inputs[1]).ParamValue.Single();
            Assert.Equal(new Point3d(2, 0, 0), circle.Center);
            Assert.Equal(3, Radius(element), 6);
        }

        [Fact]
        public void SliderBinderRefusesValuesOfTheWrongKindBeforeClamping()
        {
            var input = Element().Inputs[0];
            var property = typeof(GHInputBase).GetProperty(nameof(GHInputBase.Value));
            // Builds a fresh binder on the element's Radius input for each kind and value, setting
            // Value without writing it until UpdateValue.
            SliderBinder Binder(SliderDataType type, double value) =>
                new SliderBinder("Radius", "", 0, 0, 10, 0, type, 0, input, false, property, null) { Value = value };

            // 2.5 is not an integer, 3 is not even and 4 is not odd, so each UpdateValue throws
            // before touching the input.
            Assert.Throws<ArgumentException>(() => Binder(SliderDataType.Integer, 2.5).UpdateValue());
            Assert.Throws<ArgumentException>(() => Binder(SliderDataType.Even, 3).UpdateValue());
            Assert.Throws<ArgumentException>(() => Binder(SliderDataType.Odd, 4).UpdateValue());
            Assert.Equal(2.0, input.Value); // nothing written
            // -4 passes the integer check and is then clamped to 0.
            Binder(SliderDataType.Integer, -4).UpdateValue();
            Assert.Equal(0.0, input.Value);
        }

        [Fact]
        public void ScriptComponentsHideTheInputsUntilAccepted()
        {
            var element = GHElement.Create(Definition.Make(withScript: true));
            element.BaseBlockPlane = Plane.WorldXY;
            // An untrusted script definition gives only the authentication binder and leaves the
            // element unloaded.
            var warning = Assert.IsType<GHScriptAuthenticationBinder>(element.CreateAdapter(ApeCommonTests.Doc(), Guid.Empty).ControlBinders.Single());
            Assert.False(element.Loaded);

            // Updating the warning binder accepts the scripts, which clears the unverified flag.
            warning.UpdateValue();
            Assert.False(element.UnverifiedScriptComponentsExist);
            // The trust goes with a copy, which then loads its components.
            var trusted = (GHElement)element.Copy();
            Assert.True(trusted.Loaded);
            var binders = trusted.CreateAdapter(ApeCommonTests.Doc(), Guid.Empty).ControlBinders;
            Assert.IsType<SliderBinder>(binders[0]);
            Assert.IsType<CirclePickerBinder>(binders[1]);
        }

        [Fact]
        public void SparkInputRunsItsComponentFromThePanel()
        {
            // The spark component's static fields tell it where to write and what to write, so the
            // file can be checked after Update.
            TestSparkComponent.File = Path.Combine(TempDir(), "part.txt");
            TestSparkComponent.Text = "one part";
            var element = Element(withSpark: true);
            var spark = element.Inputs.OfType<GHSparkInput>().Single();
            Assert.Equal("Export", spark.Name);
            var adapter = element.CreateAdapter(ApeCommonTests.Doc(), Insert(element, Transform.Identity).Id);
            var binder = adapter.ControlBinders.OfType<SparkBinder>().Single();

            // Setting the spark binder and calling Update runs the component once and records its
            // message in the binder's log.
            binder.Value = true;
            adapter.Update();
            Assert.Equal("one part", File.ReadAllText(TestSparkComponent.File));
            Assert.Contains("Exported " + TestSparkComponent.File, binder.Log);
        }

        [Fact]
        public void FileSparksWriteTheirFilesAndSayWhenTheyCannot()
        {
            var dir = TempDir();
            // The semicolon delimiter shows in every written line, and Data rows become file lines
            // in order.
            var csv = new ApeSparkCsvExport { FileName = Path.Combine(dir, "a.csv"), Delimiter = ";", Data = { new List<string> { "x", "y" }, new List<string> { "1", "2" } } };
            Assert.Equal("Exported " + csv.FileName, csv.Execute());
            Assert.Equal(new[] { "x;y", "1;2" }, File.ReadAllLines(csv.FileName));
            var txt = new ApeSparkTxtExport { FileName = Path.Combine(dir, "a.txt"), Data = "text" };
            Assert.Equal("Exported " + txt.FileName, txt.Execute());
            Assert.Equal("text", File.ReadAllText(txt.FileName));

            var vox = new ApeSparkVoxExport
            {
                FileName = Path.Combine(dir, "a.vox"), XCount = 2, YCount = 3, ZCount = 4,
                OutputPaletteColors = new List<(int, int, int)> { (255, 0, 0), (0, 0, 255) },
                UniqueGridPoints = new Dictionary<Tuple<int, int, int>, int> { [Tuple.Create(0, 1, 2)] = 1, [Tuple.Create(1, 2, 3)] = 2 },
            };
            Assert.Equal("Exported " + vox.FileName, vox.Execute());
            // The file starts with the VOX tag and holds the sizes 2, 3 and 4 as 32-bit integers
            // from byte 32, with the voxel count 2 at byte 56.
            var bytes = File.ReadAllBytes(vox.FileName);
            Assert.Equal("VOX ", System.Text.Encoding.ASCII.GetString(bytes, 0, 4));
            Assert.Equal(new[] { 2, 3, 4 }, Enumerable.Range(0, 3).Select(i => BitConverter.ToInt32(bytes, 32 + 4 * i)));
            Assert.Equal(2, BitConverter.ToInt32(bytes, 56));        // voxels in XYZI
            // The four bytes at 64 hold grid point (1, 2, 3) with colour index 2.
            Assert.Equal(new byte[] { 1, 2, 3, 2 }, bytes.Skip(64).Take(4));
            // Palette colours are written as red, green and blue, followed by 255.
            Assert.Equal(new byte[] { 0, 0, 255, 255 }, bytes.Skip(84).Take(4)); // colour index 2 is the second palette entry

            var missing = Path.Combine(dir, "none", "a");
            // A missing folder turns each export into a failure message instead of an exception.
            Assert.StartsWith("Failed to export", new ApeSparkCsvExport { FileName = missing + ".csv" }.Execute());
            Assert.StartsWith("Failed to export", new ApeSparkTxtExport { FileName = missing + ".txt" }.Execute());
            vox.FileName = missing + ".vox";
            Assert.Equal("Failed to export " + vox.FileName + "! Does the containing folder exist?", vox.Execute());
        }

        [Fact]
        public void BakeSparkAddsItsGeometryToTheActiveDocument()
        {
            var doc = ApeCommonTests.Doc();
            // Counting first lets the objects past that count be taken as the baked ones.
            int before = doc.Objects.Count;
            var layer = doc.Layers.Add("Baked", System.Drawing.Color.Red);
            var bake = new ApeSparkBake
            {
                Geometry = { new LineCurve(Point3d.Origin, new Point3d(1, 0, 0)), new Point(new Point3d(0, 0, 1)) },
                Attributes = { new ObjectAttributes { LayerIndex = layer } },
            };
            // The message counts the geometries, and the first added object takes the given layer.
            Assert.Equal("Baked 2 geometries to rhino", bake.Execute());
            var added = doc.Objects.Skip(before).ToList();
            Assert.Equal(2, added.Count);
            Assert.Equal(layer, added[0].Attributes.LayerIndex);
            // An empty bake reports that nothing was added.
            Assert.Equal("No geometry to bake", new ApeSparkBake().Execute());
        }
    }
}
