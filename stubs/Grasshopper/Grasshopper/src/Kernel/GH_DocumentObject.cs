// Stand-in for Grasshopper's document objects (McNeel's Grasshopper.dll): the instance
// description (names, category, instance id), IGH_DocumentObject / GH_DocumentObject with their
// attributes, archive reading and writing, change events and menus (menus are built but never
// shown).
using GH_IO;
using GH_IO.Serialization;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Grasshopper.Kernel
{
    public partial interface IGH_InstanceDescription
    {
        string Name { get; set; }
        string NickName { get; set; }
        string Description { get; set; }
        string Category { get; set; }
        string SubCategory { get; set; }
        Guid InstanceGuid { get; }
        bool HasCategory { get; }
        bool HasSubCategory { get; }
        void NewInstanceGuid();
        void NewInstanceGuid(Guid uuid);
    }

    public partial class GH_InstanceDescription : IGH_InstanceDescription, GH_ISerializable
    {
        private Guid instanceGuid = Guid.NewGuid();

        public GH_InstanceDescription() { }

        public GH_InstanceDescription(string name, string nickname, string description, string category, string subCategory)
        {
            Name = name;
            NickName = nickname;
            Description = description;
            Category = category;
            SubCategory = subCategory;
        }

        public GH_InstanceDescription(IGH_InstanceDescription other)
            : this(other.Name, other.NickName, other.Description, other.Category, other.SubCategory)
        {
        }

        public virtual string Name { get; set; }
        public virtual string NickName { get; set; }
        public virtual string Description { get; set; }
        public string Category { get; set; }
        public string SubCategory { get; set; }
        public Guid InstanceGuid => instanceGuid;
        public bool HasCategory => !string.IsNullOrEmpty(Category);
        public bool HasSubCategory => !string.IsNullOrEmpty(SubCategory);

        public void NewInstanceGuid() => instanceGuid = Guid.NewGuid();

        public void NewInstanceGuid(Guid uuid) => instanceGuid = uuid;

        public virtual bool Write(GH_IWriter writer)
        {
            writer.SetGuid("InstanceGuid", InstanceGuid);
            writer.SetString("Name", Name ?? string.Empty);
            writer.SetString("NickName", NickName ?? string.Empty);
            writer.SetString("Description", Description ?? string.Empty);
            return true;
        }

        public virtual bool Read(GH_IReader reader)
        {
            Guid id = Guid.Empty;
            if (reader.TryGetGuid("InstanceGuid", ref id))
                instanceGuid = id;
            string text = null;
            if (reader.TryGetString("Name", ref text)) Name = text;
            if (reader.TryGetString("NickName", ref text)) NickName = text;
            if (reader.TryGetString("Description", ref text)) Description = text;
            return true;
        }
    }

    public partial class GH_ObjectChangedEventArgs : EventArgs
    {
        public GH_ObjectChangedEventArgs(IGH_DocumentObject sender, GH_ObjectEventType type)
        {
            Sender = sender;
            Type = type;
        }

        public IGH_DocumentObject Sender { get; }
        public GH_ObjectEventType Type { get; }
    }

    public delegate void IGH_DocumentObject_ObjectChangedEventHandler(IGH_DocumentObject sender, GH_ObjectChangedEventArgs e);

    public partial interface IGH_DocumentObject : IGH_InstanceDescription, GH_ISerializable
    {
        Guid ComponentGuid { get; }
        GH_Exposure Exposure { get; }
        bool Obsolete { get; }
        Bitmap Icon_24x24 { get; }
        IGH_Attributes Attributes { get; set; }
        void CreateAttributes();
        GH_Document OnPingDocument();
        void AddedToDocument(GH_Document document);
        void RemovedFromDocument(GH_Document document);
        void MovedBetweenDocuments(GH_Document oldDocument, GH_Document newDocument);
        void DocumentContextChanged(GH_Document document, GH_DocumentContext context);
        void ExpireSolution(bool recompute);
        void ExpirePreview(bool redraw);
        bool AppendMenuItems(ToolStripDropDown menu);
        event IGH_DocumentObject_ObjectChangedEventHandler ObjectChanged;
    }

    public abstract partial class GH_DocumentObject : GH_InstanceDescription, IGH_DocumentObject
    {
        protected IGH_Attributes m_attributes;

        protected GH_DocumentObject(IGH_InstanceDescription tag) : base(tag) { }

        protected GH_DocumentObject(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory)
        {
        }

        public abstract Guid ComponentGuid { get; }

        public virtual GH_Exposure Exposure => GH_Exposure.primary;

        public virtual bool Obsolete => GetType().Name.EndsWith("_OBSOLETE", StringComparison.Ordinal);

        protected virtual Bitmap Icon => null;

        protected virtual Bitmap Internal_Icon_24x24 => Icon;

        public Bitmap Icon_24x24 => Internal_Icon_24x24;

        /// <summary>Created on first use, as Grasshopper does when an object is put on a canvas.</summary>
        public IGH_Attributes Attributes
        {
            get
            {
                if (m_attributes == null)
                    CreateAttributes();
                return m_attributes;
            }
            set => m_attributes = value;
        }

        public abstract void CreateAttributes();

        /// <summary>The document that holds this object (or the component that owns it).</summary>
        public virtual GH_Document OnPingDocument() => GH_Document.FindDocumentOf(this);

        public virtual void AddedToDocument(GH_Document document) { }

        public virtual void RemovedFromDocument(GH_Document document) { }

        public virtual void MovedBetweenDocuments(GH_Document oldDocument, GH_Document newDocument) { }

        public virtual void DocumentContextChanged(GH_Document document, GH_DocumentContext context) { }

        /// <summary>
        /// Empty in this stub, so nothing is expired and no solution starts; Grasshopper's method
        /// expires this object's solution and, when recompute is true, triggers a new one.
        /// </summary>
        public virtual void ExpireSolution(bool recompute) { }

        /// <summary>
        /// Empty in this stub, so no redraw happens; in Grasshopper, expiring the preview with
        /// redraw set to true triggers a viewport redraw.
        /// </summary>
        public virtual void ExpirePreview(bool redraw) { }

        public event IGH_DocumentObject_ObjectChangedEventHandler ObjectChanged;

        public void OnObjectChanged(GH_ObjectEventType eventType) => OnObjectChanged(new GH_ObjectChangedEventArgs(this, eventType));

        public void OnObjectChanged(GH_ObjectChangedEventArgs e) => ObjectChanged?.Invoke(this, e);

        /// <summary>
        /// Does nothing in this stub, so no undo record exists for any change; Grasshopper records
        /// the change as an undo event in the owning document.
        /// </summary>
        public virtual void RecordUndoEvent(string undoName) { }

        #region Menus (built, never shown: there is no canvas)

        public virtual bool AppendMenuItems(ToolStripDropDown menu)
        {
            AppendAdditionalMenuItems(menu);
            return true;
        }

        public virtual void AppendAdditionalMenuItems(ToolStripDropDown menu) { }

        public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text) => Menu_AppendItem(menu, text, null, null, true, false);

        public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text, EventHandler click) => Menu_AppendItem(menu, text, click, null, true, false);

        public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text, EventHandler click, bool enabled) => Menu_AppendItem(menu, text, click, null, enabled, false);

        public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text, EventHandler click, bool enabled, bool @checked) => Menu_AppendItem(menu, text, click, null, enabled, @checked);

        public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text, EventHandler click, Image icon) => Menu_AppendItem(menu, text, click, icon, true, false);

        public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text, EventHandler click, Image icon, bool enabled, bool @checked)
        {
            var item = new ToolStripMenuItem(text, icon, click) { Enabled = enabled, Checked = @checked };
            menu?.Items.Add(item);
            return item;
        }

        public static ToolStripSeparator Menu_AppendSeparator(ToolStrip menu)
        {
            var separator = new ToolStripSeparator();
            menu?.Items.Add(separator);
            return separator;
        }

        #endregion

        public override bool Write(GH_IWriter writer)
        {
            base.Write(writer);
            var attributesChunk = writer.CreateChunk("Attributes");
            Attributes?.Write(attributesChunk);
            return true;
        }

        public override bool Read(GH_IReader reader)
        {
            base.Read(reader);
            var attributesChunk = reader.FindChunk("Attributes");
            if (attributesChunk != null)
                Attributes?.Read(attributesChunk);
            return true;
        }

        public override string ToString() => $"{Name} ({NickName})";
    }
}
