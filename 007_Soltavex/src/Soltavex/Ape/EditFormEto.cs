/*
 * A small topmost Eto window with Apply and Cancel buttons ends an ApeElementEditor session. Apply
 * sets ChangesApplied, processes the editor's changes, disposes the editor, closes the window and
 * then applies the changes. Cancel disposes the editor and closes the window. Closing also
 * disposes the editor, and Closed calls Cancel, so one close can dispose the editor several times.
 */
using Eto.Drawing;
using Eto.Forms;
using Soltavex.Ape.EditMode;
using Soltavex.Ape.UI;
using System;
using System.ComponentModel;
using System.Linq;

namespace Soltavex.Ape
{
    public class EditFormEto : Form
    {
        public ApeEtoCustomButton ButtonApply { get; set; }
        public ApeEtoCustomButton ButtonCancel { get; set; }
        public bool ChangesApplied { get; private set; }
        private ApeElementEditor ApeElementEditor { get; set; }

        public EditFormEto(ApeElementEditor apeElementEditor)
        {
            ApeElementEditor = apeElementEditor;

            Title = PromptMessages.editForm_WindowTitle;
            Resizable = false;
            MinimumSize = new Size(180, 32);

            MovableByWindowBackground = true;
            ShowInTaskbar = true;
            Topmost = true;
            Minimizable = false;
            Maximizable = false;

            ButtonApply = new ApeEtoCustomButton(PromptMessages.editForm_Buttons_Apply);
            ButtonApply.Padding = new Padding(4);
            // The handler is attached to MouseDown on the button's first child control, so a
            // press, not a release, triggers Apply.
            ButtonApply.Children.ToList()[0].MouseDown += (object o, MouseEventArgs e) => { ApplyChanges(); };
            ButtonCancel = new ApeEtoCustomButton(PromptMessages.editForm_Buttons_Cancel);
            ButtonCancel.Padding = new Padding(4);
            ButtonCancel.Children.ToList()[0].MouseDown += (object o, MouseEventArgs e) => { Cancel(); };

            TableLayout buttonTableLayout = new TableLayout(2, 1);
            buttonTableLayout.Add(ButtonApply, new Point(0, 0));
            buttonTableLayout.Add(ButtonCancel, new Point(1, 0));
            buttonTableLayout.SetColumnScale(0, true);
            buttonTableLayout.SetColumnScale(1, true);
            buttonTableLayout.SetRowScale(0, true);
            buttonTableLayout.Padding = new Padding(2);

            // This style colours and sets the font of any Button inside the layout.
            buttonTableLayout.Styles.Add<Button>(null, button =>
            {
                button.BackgroundColor = Color.FromArgb(236, 238, 242, 255);
                button.TextColor = Color.FromArgb(40, 40, 40, 255);
                button.Font = EtoUIProperties.BrickRegularFont ;
            });

            Content = buttonTableLayout;

            // Every close, including one from the title bar, ends in Cancel. Cancel disposes the
            // editor again and calls Close on a window that is already closing.
            Closed += (object o, EventArgs e) => { Cancel(); };
            Closing += (object o, CancelEventArgs e) => { ApeElementEditor.Dispose(); };
        }

        private void ApplyChanges()
        {
            // ChangesApplied is set first so it is already true when Close raises Closing and
            // Closed. ProcessChanges runs before Dispose, and ApplyChanges runs only after the
            // window has closed.
            ChangesApplied = true;
            ApeElementEditor.ProcessChanges();
            ApeElementEditor.Dispose();
            this.Close();
            ApeElementEditor.ApplyChanges();
        }

        private void Cancel()
        {
            ApeElementEditor.Dispose();
            this.Close();
        }
    }
}
