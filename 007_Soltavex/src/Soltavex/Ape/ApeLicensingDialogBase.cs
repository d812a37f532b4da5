/*
 * Base for the licensing dialogs: it sets the shared title, icon, minimum size, padding and
 * background, and a Cancel default result. If the plug-in is loaded the dialog is owned by the
 * Rhino main window; otherwise it is made topmost. It also holds the email and GUID patterns used
 * by subclasses.
 */
using Eto.Forms;
using Rhino.UI;

namespace Soltavex.Ape
{
    public class ApeLicensingDialogBase : Dialog<DialogResult>
    {
        /// <summary>
        /// These sizes are read once in the constructor; assigning them later does not change
        /// MinimumSize or Padding.
        /// </summary>
        public int DialogMinWidth = 340;
        public int DialogMinHeight = 300;
        public int DialogPadding = 24;
        public ApeLicensingDialogBase()
        {
            Resizable = true;
            // None of the dialogs in these files set Result, so closing them through their buttons
            // still reports Cancel.
            Result = DialogResult.Cancel;
            Title = "Ape License Mode";
            Icon = Eto.Drawing.Icon.FromResource("Soltavex.Ape.Resources.220727_Ape_logo_notransparency-01.ico");
            MinimumSize = new Eto.Drawing.Size(DialogMinWidth, DialogMinHeight);
            Padding = DialogPadding;
            BackgroundColor = UI.UIStyles.layout_Background;

            if (SoltavexApePlugIn.Instance.PluginLoaded) Owner = RhinoEtoApp.MainWindow;
            else Topmost = true;
        }

        public static string RegexEmail { get; } = @"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,3})+)$";
        /// <summary>
        /// Five hex groups of 8, 4, 4, 4 and 12 digits separated by hyphens, with no surrounding
        /// braces.
        /// </summary>
        public static string RegexGUID { get; } = @"^[a-fA-F\d]{8}(-[a-fA-F\d]{4}){3}-[a-fA-F\d]{12}$";
    }
}
