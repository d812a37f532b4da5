/*
 * Password dialog that keeps the real characters in a private list while the text box shows only
 * mask characters. The key handlers intercept typed keys, edit the list at the caret or selection,
 * then rewrite the box with one mask per stored character and restore the caret. Pressing OK
 * copies the list into pass and closes with DialogResult.OK.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Configuration.Assemblies;

namespace Soltavex.Ape.Permission
{
    public partial class PasswordForm : Form
    {
        public string pass;
        private char _passwordChar = '\u25CF';
        /// <summary>
        /// Holds the actual password; its positions match the mask characters in the text box one
        /// to one.
        /// </summary>
        private List<char> passwordChars = new List<char>();

        public PasswordForm()
        {
            this.InitializeComponent();
            this.textBox_Password.KeyPress += new KeyPressEventHandler(textBox_Password_KeyPress);
            this.textBox_Password.KeyDown += new KeyEventHandler(textBox_Password_KeyDown);
        }

        private void textBox_Password_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                ProcessDelete();
                e.Handled = true;
            }
            else if (IsIgnorableKey(e.KeyCode))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Every key press is marked handled, so the text box never inserts the typed character
        /// itself; Enter and Escape are simply dropped.
        /// </summary>
        private void textBox_Password_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)Keys.Back)
            {
                ProcessBackspace();
            }
            else if (e.KeyChar != (char)Keys.Enter && e.KeyChar != (char)Keys.Escape)
            {
                ProcessNewCharacter(e.KeyChar);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Example: with list "abc", the caret at 1 and no selection, typing x gives "axbc", four
        /// masks and the caret at 2.
        /// </summary>
        private void ProcessNewCharacter(char character)
        {
            if (this.textBox_Password.SelectionLength > 0)
            {
                RemoveSelectedCharacters();
            }
            passwordChars.Insert(this.textBox_Password.SelectionStart, character);
            ResetDisplayCharacters(this.textBox_Password.SelectionStart + 1);
        }

        /// <summary>
        /// Removes at the same index SelectionLength times, because each removal shifts the
        /// following characters down to SelectionStart.
        /// </summary>
        private void RemoveSelectedCharacters()
        {
            for (int i = 0; i < this.textBox_Password.SelectionLength; i++)
            {
                passwordChars.RemoveAt(this.textBox_Password.SelectionStart);
            }
        }

        /// <summary>
        /// Setting Text moves the caret, so it is put back afterwards.
        /// </summary>
        private void ResetDisplayCharacters(int caretPosition)
        {
            this.textBox_Password.Text = new string(this._passwordChar, this.passwordChars.Count);
            this.textBox_Password.SelectionStart = caretPosition;
        }

        private void ProcessBackspace()
        {
            if (textBox_Password.SelectionLength > 0)
            {
                RemoveSelectedCharacters();
                ResetDisplayCharacters(textBox_Password.SelectionStart);
            }
            else if (this.textBox_Password.SelectionStart > 0)
            {
                // With no selection, backspace removes the character left of the caret and moves
                // the caret back one; at position 0 nothing changes.
                passwordChars.RemoveAt(this.textBox_Password.SelectionStart - 1);
                ResetDisplayCharacters(textBox_Password.SelectionStart - 1);
            }
        }

        /// <summary>
        /// Delete at the end of the text removes nothing but still redraws the masks.
        /// </summary>
        private void ProcessDelete()
        {
            if (textBox_Password.SelectionLength > 0)
            {
                RemoveSelectedCharacters();
            }
            else if (this.textBox_Password.SelectionStart < this.textBox_Password.Text.Length)
            {
                passwordChars.RemoveAt(this.textBox_Password.SelectionStart);
            }

            ResetDisplayCharacters(this.textBox_Password.SelectionStart);
        }

        private bool IsIgnorableKey(Keys key)
        {
            return key == Keys.Escape || key == Keys.Return;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            pass = new string(passwordChars.ToArray());
            this.DialogResult = DialogResult.OK;
            Close();
        }
    }
}
