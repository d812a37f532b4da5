using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Soltavex.Ape.Grasshopper.Components
{
    /// <summary>
    /// Attributes for input components that grow the component by one 22 px strip and draw two
    /// labelled checkboxes in it, with a single Checked flag saved with the document.
    /// </summary>
    public class ApeInputComponentAttributes : GH_ComponentAttributes
    {
        /// <summary>
        /// One flag drives both boxes; there is no separate state per checkbox.
        /// </summary>
        bool Checked { get; set; }
        public ApeInputComponentAttributes(IGH_Component component) : base(component)
        {
        }

        protected override void Layout()
        {
            // Base layout must run first so Bounds holds the plain component size before the
            // checkbox strip is added.
            base.Layout();
            // Each layout helper reads the current Bounds and writes it back 22 px taller, so
            // their order sets where each box lands.
            DrawIsGlobalCheckBox();
            DrawListAccessCheckBox();
        }
        void DrawIsGlobalCheckBox()
        {
            // https://stackoverflow.com/questions/59063405/custom-ui-in-grasshopper-component-attributes
            RectangleF compBounds = Bounds;                // Original component bounds
            Rectangle compBoundsI = GH_Convert.ToRectangle(compBounds);
            // The Is Global strip goes at the bottom of the newly grown area, so it never overlaps
            // the inputs and outputs above it.
            compBoundsI.Height += 22;                // Increase height of bounds by 22px
            Rectangle rec = compBoundsI;                // Create checkbox reactangle
            rec.Y = rec.Bottom - 22;                // Move checkbox to position it at the bottom of bounds (instead of top)
            rec.Height = 15;                      // Adjust height of checkbox
            rec.Inflate(-2, -2);                    // Inflate it a little to for actual bounds
            // Writing the grown rectangle back into Bounds is what makes the canvas reserve room
            // for the checkbox.
            Bounds = compBoundsI;                     // Set component bounds to increased values

            IsGlobalCheckBoxBounds = rec;

            Rectangle checkboxBounds = new Rectangle(rec.Location, rec.Size);
            // The outline is a 10 px wide box shifted 3 px in from the strip's left edge, and the
            // label text starts 5 px to its right.
            checkboxBounds.X = checkboxBounds.Left + 3; // Move inner outline box
            checkboxBounds.Width = 10;

            IsGlobalCheckBoxOutlineBounds = checkboxBounds;
            Rectangle checkboxFillBounds = new Rectangle(checkboxBounds.Location, checkboxBounds.Size);
            checkboxFillBounds.X = checkboxBounds.Left + 2; // Move inner fill box
            // The fill sits 2 px inside the outline, 6 by 7 px, so a white outline edge stays
            // visible around the black fill.
            checkboxFillBounds.Width = 6;
            checkboxFillBounds.Y = checkboxBounds.Top + 2;
            checkboxFillBounds.Height = 7;

            IsGlobalCheckBoxFillBounds = checkboxFillBounds;
            Rectangle textBounds = new Rectangle(rec.Location, rec.Size);
            textBounds.X = checkboxBounds.Right + 5;
            textBounds.Width = rec.Width - checkboxBounds.Width;
            IsGlobalTextBounds = textBounds;
        }
        void DrawListAccessCheckBox()
        {
            // https://stackoverflow.com/questions/59063405/custom-ui-in-grasshopper-component-attributes
            RectangleF compBounds = Bounds;                // Original component bounds
            Rectangle compBoundsI = GH_Convert.ToRectangle(compBounds);
            // This runs after the Is Global layout, so Bounds already includes that strip and
            // grows by another 22 px here.
            compBoundsI.Height += 22;                // Increase height of bounds by 22px
            Rectangle rec = compBoundsI;                // Create checkbox reactangle
            // The new bottom is 22 px below the Is Global strip, so 22 px up lands exactly one
            // strip below it.
            rec.Y = rec.Bottom - 22;                // Move checkbox to position it below the Is Global checkbox
            rec.Height = 15;                      // Adjust height of checkbox
            rec.Inflate(-2, -2);                    // Inflate it a little to for actual bounds
            Bounds = compBoundsI;                     // Set component bounds to increased values

            ListAccessCheckBoxBounds = rec;

            Rectangle checkboxBounds = new Rectangle(rec.Location, rec.Size);
            checkboxBounds.X = checkboxBounds.Left + 3; // Move inner outline box
            checkboxBounds.Width = 10;

            ListAccessCheckBoxOutlineBounds = checkboxBounds;
            Rectangle checkboxFillBounds = new Rectangle(checkboxBounds.Location, checkboxBounds.Size);
            checkboxFillBounds.X = checkboxBounds.Left + 2; // Move inner fill box
            checkboxFillBounds.Width = 6;
            checkboxFillBounds.Y = checkboxBounds.Top + 2;
            checkboxFillBounds.Height = 7;

            ListAccessCheckBoxFillBounds = checkboxFillBounds;
            Rectangle textBounds = new Rectangle(rec.Location, rec.Size);
            textBounds.X = checkboxBounds.Right + 5;
            textBounds.Width = rec.Width - checkboxBounds.Width;
            ListAccessTextBounds = textBounds;
        }
        Rectangle IsGlobalCheckBoxBounds { get; set; }
        Rectangle IsGlobalTextBounds { get; set; }
        Rectangle IsGlobalCheckBoxFillBounds { get; set; }
        Rectangle IsGlobalCheckBoxOutlineBounds { get; set; }
        Rectangle ListAccessCheckBoxBounds { get; set; }
        Rectangle ListAccessTextBounds { get; set; }
        Rectangle ListAccessCheckBoxFillBounds { get; set; }
        Rectangle ListAccessCheckBoxOutlineBounds { get; set; }
        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            base.Render(canvas, graphics, channel);
            // Boxes are drawn in the Objects channel after the base render,
            // so they sit on top of the component body.
            if (channel == GH_CanvasChannel.Objects)
            {
                DrawIsGlobalCheckBox(graphics, Checked);
                // Both boxes show the same flag, so they always look alike.
                DrawListAccessCheckBox(graphics, Checked);
            }
        }
        void DrawIsGlobalCheckBox(Graphics graphics, bool isChecked)
        {
            graphics.FillRectangle(Brushes.White, IsGlobalCheckBoxOutlineBounds);
            graphics.DrawRectangle(Pens.Black, IsGlobalCheckBoxOutlineBounds);
            if (isChecked)
                graphics.FillRectangle(Brushes.Black, IsGlobalCheckBoxFillBounds);
            else
                graphics.FillRectangle(Brushes.White, IsGlobalCheckBoxFillBounds);

            graphics.DrawString("Is Global", new Font("Arial", 6), Brushes.Black, IsGlobalTextBounds);
        }

        void DrawListAccessCheckBox(Graphics graphics, bool isChecked)
        {
            graphics.FillRectangle(Brushes.White, ListAccessCheckBoxOutlineBounds);
            graphics.DrawRectangle(Pens.Black, ListAccessCheckBoxOutlineBounds);
            if (isChecked)
                graphics.FillRectangle(Brushes.Black, ListAccessCheckBoxFillBounds);
            else
                graphics.FillRectangle(Brushes.White, ListAccessCheckBoxFillBounds);

            // This is the same label text as the Is Global box.
            graphics.DrawString("Is Global", new Font("Arial", 6), Brushes.Black, ListAccessTextBounds);
        }

        public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Only the small fill square counts as a hit, not the whole strip or the label.
                if (((RectangleF)IsGlobalCheckBoxFillBounds).Contains(e.CanvasLocation))
                {
                    try
                    {
                        Checked = !Checked;
                        ((ApeInputComponent)Owner).ReCalculate();
                        sender.Refresh();
                    }
                    catch
                    {
                    }
                    return GH_ObjectResponse.Handled;
                }
            }
            return base.RespondToMouseDown(sender, e);
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            // This key must match the one Read looks up, or saved state is lost on reopen.
            writer.SetBoolean("Checked", Checked);
            return base.Write(writer);
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            var toggleValue = false;
            // Older files without the key keep the default false.
            reader.TryGetBoolean("Checked", ref toggleValue);
            Checked = toggleValue;
            return base.Read(reader);
        }
    }
}
