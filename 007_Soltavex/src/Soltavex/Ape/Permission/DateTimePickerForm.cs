/*
 * Date picking dialog: DateTime follows the picker on every ValueChanged, so it stays
 * default(DateTime) unless the value changes, and OK closes with DialogResult.OK.
 */
using System;
using System.Windows.Forms;
using System.Configuration.Assemblies;



namespace Soltavex.Ape.Permission
{
    public partial class DateTimePickerForm : Form
    {
        public DateTime DateTime { get; set; }

        public DateTimePickerForm()
        {
            this.InitializeComponent();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            Close();
        }

        private void dateTimePicker1_ValueChanged(object sender, EventArgs e)
        {
            this.DateTime = dateTimePicker1.Value;
        }
    }
}
