/*
 * A parameter that outputs one Rhino object color source chosen on the parameter itself, not
 * received from wires. NextSource and PreviousSource cycle an index through the three sources in
 * ColorSources and expire the solution. CollectVolatileData_Custom then replaces the held data
 * with one ColorSourceGoo for the current selection. The selection is saved as its enum name in
 * two places, Write/Read and SaveState/LoadState, and each restore recomputes the index so cycling
 * continues from the loaded value.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using GH_IO.Serialization;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino;
using Soltavex.Ape.Grasshopper.Components;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Soltavex.Ape.Grasshopper.Properties;

namespace Soltavex.Ape.Grasshopper.CustomData
{
    public class ColorSourceParam : GH_Param<ColorSourceGoo>, IGH_PreviewObject, IGH_BakeAwareObject, IGH_StateAwareObject
    {
        private readonly List<ObjectColorSource> m_colorSources;
        private bool m_hidden;
        private ObjectColorSource selectedSource;
        /// <summary>
        /// Index into ColorSources. Its start value of 1 makes the category constructor select
        /// ColorFromLayer.
        /// </summary>
        private int selectedSourceIndex = 1;
        /// <summary>
        /// Cycle order is object, layer, material; stepping past either end wraps to the other end.
        /// </summary>
        private List<ObjectColorSource> ColorSources = new List<ObjectColorSource> { ObjectColorSource.ColorFromObject, ObjectColorSource.ColorFromLayer, ObjectColorSource.ColorFromMaterial };

        public override Guid ComponentGuid => new Guid("03976159-86D2-4DCA-9D8E-4D74C7E2ECDB");

        protected override System.Drawing.Bitmap Icon => Resources.release_ColourSource;

        public bool Hidden
        {
            get
            {
                return m_hidden;
            }

            set
            {
                m_hidden = value;
            }
        }

        public bool IsPreviewCapable => true;

        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        public BoundingBox ClippingBox => Preview_ComputeClippingBox();

        /// <summary>
        /// Reports bake capability only while the parameter holds data.
        /// </summary>
        public bool IsBakeCapable => !m_data.IsEmpty;

        public ObjectColorSource SelectedSource
        {
            get
            {
                return selectedSource;
            }

            set
            {
                selectedSource = value;
            }
        }

        public ColorSourceParam(string category, string subCategory)
          : base("ColorSource", "ColorSource", "", category, subCategory, GH_ParamAccess.item)
        {
            // Only this constructor syncs selectedSource with the starting index; the
            // parameterless one leaves selectedSource at its default enum value.
            this.selectedSource = ColorSources[selectedSourceIndex];
        }

        public ColorSourceParam() : base(new GH_InstanceDescription("Ape ColorSource", "Ape ColorSource", "Adaptive Parts Environment ColorSource (Ape ColorSource) \nSets the color source for the Ape Block.", "Adaptive Parts", "Elements"))
        {
            m_colorSources = new List<ObjectColorSource>();
            this.m_hidden = false;
            m_colorSources.Add(ObjectColorSource.ColorFromObject);
            m_colorSources.Add(ObjectColorSource.ColorFromLayer);
            m_colorSources.Add(ObjectColorSource.ColorFromMaterial);
        }

        public override void CreateAttributes()
        {
            // ApeColorSourceAttributes supplies the canvas appearance and interaction for this
            // parameter.
            m_attributes = new ApeColorSourceAttributes(this);
        }

        public void DrawViewportWires(IGH_PreviewArgs args)
        {
            Preview_DrawWires(args);
        }

        public void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            Preview_DrawMeshes(args);
        }

        /// <summary>
        /// Example: at index 2 (material), the index becomes 3, which is not less than the count of
        /// 3, so it wraps to 0 (object). ExpireSolution(true) recomputes right away so downstream
        /// components get the new source.
        /// </summary>
        public void NextSource()
        {
            ++selectedSourceIndex;
            selectedSourceIndex = (selectedSourceIndex >= ColorSources.Count) ? 0 : selectedSourceIndex;
            this.selectedSource = ColorSources[selectedSourceIndex];
            this.ExpireSolution(true);
        }
        /// <summary>
        /// Example: at index 0, the index becomes -1, which wraps to Count - 1 = 2 (material).
        /// </summary>
        public void PreviousSource()
        {
            --selectedSourceIndex;
            selectedSourceIndex = (selectedSourceIndex < 0 ) ? ColorSources.Count - 1 : selectedSourceIndex;
            this.selectedSource = ColorSources[selectedSourceIndex];
            this.ExpireSolution(true);
        }

        public void BakeGeometry(RhinoDoc doc, List<Guid> obj_ids)
        {
        }

        public void BakeGeometry(RhinoDoc doc, ObjectAttributes att, List<Guid> obj_ids)
        {
        }
        protected override ColorSourceGoo InstantiateT()
        {
            return new ColorSourceGoo();
        }

        /// <summary>
        /// Only raw ObjectColorSource values are converted here; anything else returns null.
        /// </summary>
        protected override ColorSourceGoo PreferredCast(object data)
        {
            if (data is ObjectColorSource)
            {
                return new ColorSourceGoo((ObjectColorSource)data);
            }
            return null;
        }

        /// <summary>
        /// Clearing first leaves exactly one item, at path {0}, whenever this runs.
        /// </summary>
        protected override void CollectVolatileData_Custom()
        {
            m_data.Clear();
            m_data.Append(new ColorSourceGoo(selectedSource), new GH_Path(0));
            return;
        }

        /// <summary>
        /// Saves the enum name; LoadState parses it back with Enum.Parse, which throws on a name it
        /// does not recognise.
        /// </summary>
        public string SaveState()
        {
            return selectedSource.ToString();
        }

        public void LoadState(string state)
        {
            selectedSource = (ObjectColorSource)Enum.Parse(typeof(ObjectColorSource), state);
            // IndexOf returns -1 for a source outside the three, and NextSource would then move to
            // index 0. ExpireSolution(false) marks the parameter expired without starting a new
            // solution.
            this.selectedSourceIndex = ColorSources.IndexOf(selectedSource);
            ExpireSolution(false);
        }
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            writer.SetString("SelectedSource", this.SelectedSource.ToString());
            return base.Write(writer);
        }
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            // Files written without this key keep the selection made by the constructor.
            if (reader.ItemExists("SelectedSource"))
            {
                this.SelectedSource = (ObjectColorSource)Enum.Parse(typeof(ObjectColorSource), reader.GetString("SelectedSource"));
                this.selectedSourceIndex = ColorSources.IndexOf(SelectedSource);
            }
            return base.Read(reader);
        }
    }
}
