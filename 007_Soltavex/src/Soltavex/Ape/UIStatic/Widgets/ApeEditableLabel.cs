/*
 * Provides a label that turns into a text box when double-clicked and turns back when Enter is
 * released or the text box loses focus. Both controls bind to the same model property, and they
 * swap places in cell (0,0) of this table. The text box uses manual binding, so the model only
 * changes when editing stops. The isEditing flag makes repeated begin or stop requests do nothing.
 */
using Eto.Forms;
using Soltavex.Ape.UI;
using System;

namespace Soltavex.Ape.UIStatic.Widgets
{
    public class ApeEditableLabel : TableLayout
    {
        private Label label;
        private TextBox textBox;
        private bool isEditing;

        public event EventHandler FinishedEditing;

        public ApeEditableLabel(string text)
        {
            label = UIGeneralAssemblyMethods.GetLabel(text);
            label.MouseDoubleClick += (object o, MouseEventArgs e) => BeginEditing();

            textBox = UIGeneralAssemblyMethods.GetTextBox(text);
            textBox.Style = "ApeBrickTextBox";
            textBox.LostFocus += (object o, EventArgs e) => StopEditing();
            textBox.KeyUp += (object o, KeyEventArgs e) => { if (e.Key == Keys.Enter) StopEditing(); };

            Rows.Add(new TableRow(label));
        }

        /// <summary>
        /// Order matters here: the edited text is written to the model first, then FinishedEditing
        /// is raised so listeners see the new value, then the label rereads the model before it
        /// takes the cell back. If editing has already stopped, for example when Enter is followed
        /// by focus loss, the call returns at once.
        /// </summary>
        private void StopEditing()
        {
            if (!isEditing)
                return;

            textBox.Bindings.Update(Eto.Forms.BindingUpdateMode.Source);
            FinishedEditing?.Invoke(this, EventArgs.Empty);
            label.Bindings.Update(Eto.Forms.BindingUpdateMode.Destination);
            Add(label, 0, 0);
            isEditing = false;
        }

        public void BeginEditing()
        {
            if (isEditing)
                return;

            // The text box rereads the model before it is shown, so it starts from the current
            // value rather than any leftover text.
            textBox.Bindings.Update(Eto.Forms.BindingUpdateMode.Destination);
            Add(textBox, 0, 0);
            isEditing = true;
        }

        /// <summary>
        /// Binds the label and the text box to the named property. The text box binding is Manual,
        /// so typing does not change the model until StopEditing pushes it.
        /// </summary>
        public void AddTextBinding(object model, string propertyName)
        {
            label.TextBinding.Bind(model, propertyName);
            textBox.TextBinding.Bind(model, propertyName, DualBindingMode.Manual);
            textBox.Bindings.Update(Eto.Forms.BindingUpdateMode.Destination);
        }
    }
}
