// Stand-in for Grasshopper's object attributes (McNeel's Grasshopper.dll): where an object sits on
// the canvas, its parent (a component for its parameters) and its selection. There is no canvas:
// layout keeps a fixed box around the pivot and rendering does nothing.
using GH_IO;
using GH_IO.Serialization;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using System;
using System.Drawing;

namespace Grasshopper.Kernel
{
    public partial interface IGH_Attributes : GH_ISerializable
    {
        IGH_DocumentObject DocObject { get; }
        IGH_Attributes Parent { get; set; }
        IGH_Attributes GetTopLevel { get; }
        bool IsTopLevel { get; }
        Guid InstanceGuid { get; }
        RectangleF Bounds { get; set; }
        PointF Pivot { get; set; }
        bool Selected { get; set; }
        bool HasInputGrip { get; }
        bool HasOutputGrip { get; }
        bool AllowMessageBalloon { get; }
        void ExpireLayout();
        void PerformLayout();
    }

    public abstract partial class GH_Attributes<T> : IGH_Attributes where T : IGH_DocumentObject
    {
        private bool layoutExpired = true;

        protected GH_Attributes(T owner)
        {
            Owner = owner;
        }

        public T Owner { get; }

        public IGH_DocumentObject DocObject => Owner;

        public IGH_Attributes Parent { get; set; }

        public IGH_Attributes GetTopLevel => Parent == null ? this : Parent.GetTopLevel;

        public bool IsTopLevel => Parent == null;

        public Guid InstanceGuid => Owner == null ? Guid.Empty : Owner.InstanceGuid;

        public virtual RectangleF Bounds { get; set; }

        public virtual PointF Pivot { get; set; }

        public virtual bool Selected { get; set; }

        public virtual bool HasInputGrip => true;

        public virtual bool HasOutputGrip => true;

        public virtual bool AllowMessageBalloon => true;

        public void ExpireLayout() => layoutExpired = true;

        public void PerformLayout()
        {
            if (!layoutExpired)
                return;
            Layout();
            layoutExpired = false;
        }

        protected virtual void Layout()
        {
            // Each layout gives the same 100 by 40 box at the pivot, whatever the owner holds;
            // Grasshopper's own component and parameter attributes size the box to fit their name
            // and parameters.
            Bounds = new RectangleF(Pivot.X, Pivot.Y, 100, 40);
        }

        protected virtual void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel) { }

        public virtual GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;

        public virtual GH_ObjectResponse RespondToMouseDoubleClick(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;

        public virtual bool Write(GH_IWriter writer)
        {
            writer.SetDrawingPointF("Pivot", Pivot);
            writer.SetBoolean("Selected", Selected);
            return true;
        }

        public virtual bool Read(GH_IReader reader)
        {
            if (reader.ItemExists("Pivot"))
                Pivot = reader.GetDrawingPointF("Pivot");
            bool selected = false;
            if (reader.TryGetBoolean("Selected", ref selected))
                Selected = selected;
            ExpireLayout();
            return true;
        }
    }
}

namespace Grasshopper.Kernel.Attributes
{
    public partial class GH_ComponentAttributes : GH_Attributes<IGH_Component>
    {
        /// <summary>
        /// These attributes report both an input and an output grip, as the base class does; in
        /// Grasshopper a component's attributes report neither, since its wires attach to the grips
        /// of its parameters.
        /// </summary>
        public GH_ComponentAttributes(IGH_Component component) : base(component) { }
    }

    public partial class GH_FloatingParamAttributes : GH_Attributes<IGH_Param>
    {
        public GH_FloatingParamAttributes(IGH_Param param) : base(param) { }
    }

    /// <summary>Attributes of a parameter that belongs to a component.</summary>
    public partial class GH_LinkedParamAttributes : GH_Attributes<IGH_Param>
    {
        public GH_LinkedParamAttributes(IGH_Param param, IGH_Attributes parent) : base(param)
        {
            Parent = parent;
        }
    }
}
