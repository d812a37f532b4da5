/*
 * Hidden command that opens an empty, resizable, dark grey modal Eto dialog of 400 by 600 over the
 * Rhino main window and returns Success once the dialog closes.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.UI;
using Command = Rhino.Commands.Command;

namespace Soltavex.Ape.Commands.Testing
{
    [CommandStyle(Style.Hidden)]
    public class apeEditableLabelEto : Command
    {
        /// <summary>
        /// Set by the constructor, so it holds the most recently constructed command object.
        /// </summary>
        static apeEditableLabelEto _instance;

        public apeEditableLabelEto()
        {
            _instance = this;
        }

        ///<summary>The only instance of the EditableLabel command.</summary>
        public static apeEditableLabelEto Instance
        {
            get { return _instance; }
        }

        public override string EnglishName => "apeLabel";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            Dialog dialog = new Dialog();
            dialog.Width = 400;
            dialog.Height = 600;
            dialog.Resizable = true;
            dialog.BackgroundColor = Colors.DarkGray;
            dialog.Padding = 2;

            DynamicLayout layout = new DynamicLayout();

            // The layout has no controls yet, so the dialog shows only its background.
            dialog.Content = layout;

            dialog.ShowModal(RhinoEtoApp.MainWindow);

            return Result.Success;


        }
    }
}
