/*
 * Backs the plug-in options page. On construction it loads the language preference, scripting
 * policy and checks-and-statistics flag from ApePlugInConfigSettings, and it offers a bake folder
 * path chosen through a folder dialog. Each property raises change notification so bound controls
 * update; the four public string fields hold link texts for the page.
 */
using Eto.Forms;
using Soltavex.Ape.Data;
using Rhino.UI;
using System.Windows.Input;

using EtoColor = Eto.Drawing.Color;
using SystemColor = System.Drawing.Color;

namespace Soltavex.Ape.UIStatic.ViewModels
{
    public class ApeOptionsPageViewModel : StaticViewModelBase
    {
        public string SoltavexUrl = "www.soltavex.com";
        public string PrivacyPolicyUrl = "www.example.com";
        public string EULAUrl = "www.example.com";
        public string ThirdPartyUrl = "www.example.com";


        public ApeOptionsPageViewModel()
        {
            LanguagePreference = ApePlugInConfigSettings.LanguagePreference;
            ScriptingPolicy = ApePlugInConfigSettings.ScriptingPolicy;
            ChecksAndStatisticsEnabled = ApePlugInConfigSettings.ChecksAndStatisticsEnabled;
        }

        /// <summary>
        /// Starts as null because the constructor does not load it; it is set only through
        /// GetDefaultFolder.
        /// </summary>
        public string BakeFolderPath
        {
            get { return bakeFolderPath; }
            set { bakeFolderPath = value; RaisePropertyChanged(nameof(BakeFolderPath)); }
        }

        public void GetDefaultFolder()
        {
            var selectFolderPanel = new SelectFolderDialog();
            // The dialog is parented to Rhino's main window; only Ok updates the path, and any
            // other result leaves it unchanged.
            switch (selectFolderPanel.ShowDialog(Rhino.UI.RhinoEtoApp.MainWindow))
            {
                case (DialogResult.Ok):
                    BakeFolderPath = selectFolderPanel.Directory;
                    break;
                default:
                    break;
            };
        }

        /// <summary>
        /// Each read creates a new command that opens the folder dialog.
        /// </summary>
        public ICommand GetBakeFolderCommand => new RelayCommand(() => { GetDefaultFolder(); });

        private string bakeFolderPath;
        private ApeScriptingPolicy scriptingPolicy;
        public ApeScriptingPolicy ScriptingPolicy
        {
            get => scriptingPolicy;
            set { scriptingPolicy = value; RaisePropertyChanged(nameof(ScriptingPolicy)); }
        }
        private ApeLanguagePreference languagePreference;
        public ApeLanguagePreference LanguagePreference
        {
            get => languagePreference;
            set { languagePreference = value; RaisePropertyChanged(nameof(LanguagePreference)); }
        }

        private bool checksAndStatisticsEnabled;

        public bool ChecksAndStatisticsEnabled
        {
            get => checksAndStatisticsEnabled;
            // This setter returns early when the value is unchanged, whereas the other setters
            // always raise notification.
            set { if (value == checksAndStatisticsEnabled) { return; } checksAndStatisticsEnabled = value; RaisePropertyChanged(nameof(ChecksAndStatisticsEnabled)); }
        }

        /// <summary>
        /// Converts Rhino's frame background colour to an Eto colour and formats it as hex text.
        /// </summary>
        private static string BackGroundColorHex => Rhino.ApplicationSettings.AppearanceSettings.FrameBackgroundColor.ToEto().ToHex(true);
    }
}
