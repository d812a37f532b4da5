// Stand-in for Grasshopper's special objects (McNeel's Grasshopper.dll, namespace
// Grasshopper.Kernel.Special): number slider, boolean toggle, panel, value list, colour swatch and
// picker (parameters whose data is the value set on them), groups and clusters. Their type ids
// are the stand-in's own.
using GH_IO.Serialization;
using Grasshopper.GUI.Base;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;

namespace Grasshopper.GUI.Base
{
    public enum GH_SliderAccuracy
    {
        Float = 0,
        Integer = 1,
        Even = 2,
        Odd = 3,
    }

    /// <summary>The value and range of a slider.</summary>
    public partial class GH_SliderBase
    {
        private decimal value;

        public decimal Minimum { get; set; } = 0m;
        public decimal Maximum { get; set; } = 1m;
        public GH_SliderAccuracy Type { get; set; } = GH_SliderAccuracy.Float;
        public int DecimalPlaces { get; set; } = 3;

        /// <summary>Kept inside the range and rounded to the slider's accuracy.</summary>
        public decimal Value
        {
            get => value;
            set => this.value = Fit(value);
        }

        private decimal Fit(decimal v)
        {
            v = Math.Max(Minimum, Math.Min(Maximum, v));
            switch (Type)
            {
                case GH_SliderAccuracy.Integer: return Math.Round(v);
                case GH_SliderAccuracy.Even: return Math.Round(v / 2) * 2;
                case GH_SliderAccuracy.Odd: return Math.Round((v - 1) / 2) * 2 + 1;
                default: return Math.Round(v, DecimalPlaces);
            }
        }
    }
}

namespace Grasshopper.Kernel.Special
{
    public partial class GH_NumberSlider : GH_Param<GH_Number>
    {
        public GH_NumberSlider() : base(new GH_InstanceDescription("Number Slider", string.Empty, "Numeric slider for single values", "Params", "Input"), GH_ParamAccess.item) { }

        public override Guid ComponentGuid => new Guid("3a0b9f7d-5b0e-4d8e-9d63-61f1d2f4a001");

        public GH_SliderBase Slider { get; } = new GH_SliderBase();

        public decimal CurrentValue => Slider.Value;

        public string ImpliedNickName => string.IsNullOrEmpty(NickName) ? null : NickName;

        public bool SetSliderValue(decimal value)
        {
            var old = Slider.Value;
            Slider.Value = value;
            return Slider.Value != old;
        }

        protected override void CollectVolatileData_Custom() => m_data.Append(new GH_Number((double)CurrentValue), new GH_Path(0));

        public override bool Write(GH_IWriter writer)
        {
            base.Write(writer);
            var chunk = writer.CreateChunk("Slider");
            chunk.SetDouble("Min", (double)Slider.Minimum);
            chunk.SetDouble("Max", (double)Slider.Maximum);
            chunk.SetDouble("Value", (double)Slider.Value);
            chunk.SetInt32("Interval", (int)Slider.Type);
            chunk.SetInt32("Digits", Slider.DecimalPlaces);
            return true;
        }

        public override bool Read(GH_IReader reader)
        {
            base.Read(reader);
            var chunk = reader.FindChunk("Slider");
            if (chunk != null)
            {
                Slider.Type = (GH_SliderAccuracy)chunk.GetInt32("Interval");
                Slider.DecimalPlaces = chunk.GetInt32("Digits");
                Slider.Minimum = (decimal)chunk.GetDouble("Min");
                Slider.Maximum = (decimal)chunk.GetDouble("Max");
                Slider.Value = (decimal)chunk.GetDouble("Value");
            }
            return true;
        }
    }

    public partial class GH_BooleanToggle : GH_Param<GH_Boolean>
    {
        public GH_BooleanToggle() : base(new GH_InstanceDescription("Boolean Toggle", "Toggle", "Boolean (true/false) toggle", "Params", "Input"), GH_ParamAccess.item) { }

        public override Guid ComponentGuid => new Guid("3a0b9f7d-5b0e-4d8e-9d63-61f1d2f4a002");

        public bool Value { get; set; }

        protected override void CollectVolatileData_Custom() => m_data.Append(new GH_Boolean(Value), new GH_Path(0));

        public override bool Write(GH_IWriter writer)
        {
            base.Write(writer);
            writer.SetBoolean("ToggleValue", Value);
            return true;
        }

        public override bool Read(GH_IReader reader)
        {
            base.Read(reader);
            bool value = false;
            if (reader.TryGetBoolean("ToggleValue", ref value))
                Value = value;
            return true;
        }
    }

    public partial class GH_PanelProperties
    {
        /// <summary>The whole text is one item; otherwise each line is an item.</summary>
        public bool Multiline { get; set; } = true;
    }

    public partial class GH_Panel : GH_Param<GH_String>
    {
        public GH_Panel() : base(new GH_InstanceDescription("Panel", string.Empty, "A panel for custom notes and text values", "Params", "Input"), GH_ParamAccess.item) { }

        public override Guid ComponentGuid => new Guid("3a0b9f7d-5b0e-4d8e-9d63-61f1d2f4a003");

        public GH_PanelProperties Properties { get; } = new GH_PanelProperties();

        public string UserText { get; private set; } = string.Empty;

        public void SetUserText(string text) => UserText = text ?? string.Empty;

        protected override void CollectVolatileData_Custom()
        {
            if (Properties.Multiline)
            {
                m_data.Append(new GH_String(UserText), new GH_Path(0));
                return;
            }
            foreach (var line in UserText.Replace("\r\n", "\n").Split('\n'))
                m_data.Append(new GH_String(line), new GH_Path(0));
        }

        public override bool Write(GH_IWriter writer)
        {
            base.Write(writer);
            writer.SetString("UserText", UserText);
            writer.SetBoolean("Multiline", Properties.Multiline);
            return true;
        }

        public override bool Read(GH_IReader reader)
        {
            base.Read(reader);
            string text = null;
            if (reader.TryGetString("UserText", ref text))
                UserText = text;
            bool multiline = true;
            if (reader.TryGetBoolean("Multiline", ref multiline))
                Properties.Multiline = multiline;
            return true;
        }
    }

    public enum GH_ValueListMode
    {
        CheckList = 0,
        DropDown = 1,
        Sequence = 2,
        Cycle = 3,
    }

    public partial class GH_ValueListItem
    {
        public GH_ValueListItem(string name, string expression)
        {
            Name = name;
            Expression = expression;
        }

        public string Name { get; set; }
        public string Expression { get; set; }
        public bool Selected { get; set; }

        /// <summary>The expression's value: quoted text, true/false, or a number.</summary>
        public IGH_Goo Value
        {
            get
            {
                // Only quoted text, true or false, whole numbers and decimal numbers in invariant
                // culture are recognised; anything else comes out as its trimmed text, for example
                // "2*3" gives the string "2*3". Grasshopper's value list instead evaluates the
                // expression with its expression parser, so there "2*3" gives 6.
                var e = (Expression ?? string.Empty).Trim();
                if (e.Length >= 2 && e.StartsWith("\"") && e.EndsWith("\""))
                    return new GH_String(e.Substring(1, e.Length - 2));
                if (bool.TryParse(e, out bool b))
                    return new GH_Boolean(b);
                if (int.TryParse(e, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i))
                    return new GH_Integer(i);
                if (double.TryParse(e, NumberStyles.Float, CultureInfo.InvariantCulture, out double d))
                    return new GH_Number(d);
                return new GH_String(e);
            }
        }
    }

    public partial class GH_ValueList : GH_Param<IGH_Goo>
    {
        public GH_ValueList() : base(new GH_InstanceDescription("Value List", "List", "Provides a list of preset values to choose from", "Params", "Input"), GH_ParamAccess.item) { }

        public override Guid ComponentGuid => new Guid("3a0b9f7d-5b0e-4d8e-9d63-61f1d2f4a004");

        public List<GH_ValueListItem> ListItems { get; } = new List<GH_ValueListItem>();

        public GH_ValueListMode ListMode { get; set; } = GH_ValueListMode.DropDown;

        public List<GH_ValueListItem> SelectedItems => ListItems.Where(i => i.Selected).ToList();

        public GH_ValueListItem FirstSelectedItem => ListItems.FirstOrDefault(i => i.Selected);

        public void SelectItem(int index)
        {
            for (int i = 0; i < ListItems.Count; i++)
                ListItems[i].Selected = i == index;
        }

        public void ToggleItem(int index)
        {
            if (index >= 0 && index < ListItems.Count)
                ListItems[index].Selected = !ListItems[index].Selected;
        }

        public void NextItem() => Step(1);

        public void PrevItem() => Step(-1);

        private void Step(int offset)
        {
            if (ListItems.Count == 0)
                return;
            int current = ListItems.FindIndex(i => i.Selected);
            int next = current + offset;
            if (ListMode == GH_ValueListMode.Cycle)
                next = (next % ListItems.Count + ListItems.Count) % ListItems.Count;
            else
                next = Math.Max(0, Math.Min(ListItems.Count - 1, next));
            SelectItem(next);
        }

        protected override IGH_Goo InstantiateT() => new GH_ObjectWrapper();

        protected override void CollectVolatileData_Custom()
        {
            if (ListMode != GH_ValueListMode.CheckList && ListItems.Count > 0 && FirstSelectedItem == null)
                ListItems[0].Selected = true;
            var selected = ListMode == GH_ValueListMode.CheckList ? SelectedItems : new[] { FirstSelectedItem }.Where(i => i != null).ToList();
            foreach (var item in selected)
                m_data.Append(item.Value, new GH_Path(0));
        }

        public override bool Write(GH_IWriter writer)
        {
            base.Write(writer);
            writer.SetInt32("ListMode", (int)ListMode);
            writer.SetInt32("ListCount", ListItems.Count);
            for (int i = 0; i < ListItems.Count; i++)
            {
                var chunk = writer.CreateChunk("ListItem", i);
                chunk.SetString("Name", ListItems[i].Name);
                chunk.SetString("Expression", ListItems[i].Expression);
                chunk.SetBoolean("Selected", ListItems[i].Selected);
            }
            return true;
        }

        public override bool Read(GH_IReader reader)
        {
            base.Read(reader);
            int mode = 0;
            if (reader.TryGetInt32("ListMode", ref mode))
                ListMode = (GH_ValueListMode)mode;
            ListItems.Clear();
            int count = 0;
            reader.TryGetInt32("ListCount", ref count);
            for (int i = 0; i < count; i++)
            {
                var chunk = reader.FindChunk("ListItem", i);
                if (chunk == null)
                    continue;
                ListItems.Add(new GH_ValueListItem(chunk.GetString("Name"), chunk.GetString("Expression")) { Selected = chunk.GetBoolean("Selected") });
            }
            return true;
        }
    }

    public partial class GH_ColourSwatch : GH_Param<GH_Colour>
    {
        public GH_ColourSwatch() : base(new GH_InstanceDescription("Colour Swatch", "Swatch", "Colour (palette) swatch", "Params", "Input"), GH_ParamAccess.item) { }

        public override Guid ComponentGuid => new Guid("3a0b9f7d-5b0e-4d8e-9d63-61f1d2f4a005");

        public Color SwatchColour { get; set; } = Color.Black;

        protected override void CollectVolatileData_Custom() => m_data.Append(new GH_Colour(SwatchColour), new GH_Path(0));

        public override bool Write(GH_IWriter writer)
        {
            base.Write(writer);
            writer.SetDrawingColor("SwatchColor", SwatchColour);
            return true;
        }

        public override bool Read(GH_IReader reader)
        {
            base.Read(reader);
            if (reader.ItemExists("SwatchColor"))
                SwatchColour = reader.GetDrawingColor("SwatchColor");
            return true;
        }
    }

    public partial class GH_ColourPickerObject : GH_Param<GH_Colour>
    {
        public GH_ColourPickerObject() : base(new GH_InstanceDescription("Colour Picker", "Colour", "Colour picker", "Params", "Input"), GH_ParamAccess.item) { }

        public override Guid ComponentGuid => new Guid("3a0b9f7d-5b0e-4d8e-9d63-61f1d2f4a006");

        public Color Colour { get; set; } = Color.Black;

        protected override void CollectVolatileData_Custom() => m_data.Append(new GH_Colour(Colour), new GH_Path(0));

        public override bool Write(GH_IWriter writer)
        {
            base.Write(writer);
            writer.SetDrawingColor("Colour", Colour);
            return true;
        }

        public override bool Read(GH_IReader reader)
        {
            base.Read(reader);
            if (reader.ItemExists("Colour"))
                Colour = reader.GetDrawingColor("Colour");
            return true;
        }
    }

    /// <summary>A named, coloured set of objects (kept by instance id).</summary>
    public partial class GH_Group : GH_DocumentObject
    {
        public GH_Group() : base(new GH_InstanceDescription("Group", "Group", "A group of Grasshopper objects", "Params", "Util")) { }

        public override Guid ComponentGuid => new Guid("3a0b9f7d-5b0e-4d8e-9d63-61f1d2f4a007");

        public Color Colour { get; set; } = Color.FromArgb(150, 170, 135, 255);

        public List<Guid> ObjectIDs { get; } = new List<Guid>();

        public override void CreateAttributes() => Attributes = new Attributes.GH_GroupAttributes(this);

        public void AddObject(Guid id)
        {
            if (!ObjectIDs.Contains(id))
                ObjectIDs.Add(id);
        }

        public void RemoveObject(Guid id) => ObjectIDs.Remove(id);

        public List<IGH_DocumentObject> Objects()
        {
            var document = OnPingDocument();
            return document == null ? new List<IGH_DocumentObject>() : ObjectIDs.Select(id => document.FindObject(id, true)).Where(o => o != null).ToList();
        }

        public override bool Write(GH_IWriter writer)
        {
            base.Write(writer);
            writer.SetDrawingColor("Colour", Colour);
            writer.SetInt32("ID_Count", ObjectIDs.Count);
            for (int i = 0; i < ObjectIDs.Count; i++)
                writer.SetGuid("ID", i, ObjectIDs[i]);
            return true;
        }

        public override bool Read(GH_IReader reader)
        {
            base.Read(reader);
            if (reader.ItemExists("Colour"))
                Colour = reader.GetDrawingColor("Colour");
            ObjectIDs.Clear();
            int count = 0;
            reader.TryGetInt32("ID_Count", ref count);
            for (int i = 0; i < count; i++)
                ObjectIDs.Add(reader.GetGuid("ID", i));
            return true;
        }
    }

    /// <summary>
    /// A cluster. The stand-in cannot hold an inner document, so exploding one only takes it out
    /// of its document.
    /// </summary>
    public partial class GH_Cluster : GH_Component
    {
        public GH_Cluster() : base("Cluster", "Cluster", "Contains a cluster of objects", "Params", "Util") { }

        public override Guid ComponentGuid => new Guid("3a0b9f7d-5b0e-4d8e-9d63-61f1d2f4a008");

        /// <summary>
        /// No parameters are registered, so a cluster here has no inputs or outputs and solving
        /// produces nothing. Grasshopper's cluster takes its inputs and outputs from the hooks of
        /// its inner document and solves that document.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager) { }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager) { }

        protected override void SolveInstance(IGH_DataAccess DA) { }

        public bool ExplodeCluster()
        {
            var document = OnPingDocument();
            return document != null && document.RemoveObject(this, false);
        }
    }
}

namespace Grasshopper.Kernel.Attributes
{
    public partial class GH_GroupAttributes : GH_Attributes<Special.GH_Group>
    {
        public GH_GroupAttributes(Special.GH_Group owner) : base(owner) { }
    }
}
