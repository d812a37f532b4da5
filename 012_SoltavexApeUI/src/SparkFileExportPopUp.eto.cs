/*
 * Builds a modal message dialog from a view model, showing its Message centered and word-wrapped
 * above a single Ok button and titled with its Title. Result starts as DoNothing and becomes
 * Override only when Ok is pressed while FileExists is true. Closing the dialog any other way
 * returns DoNothing.
 */
using Soltavex.Ape.UI.ViewModels;
using Eto.Forms;

namespace Soltavex.Ape.UI
{
    public class EtoSparkFileExportPopUp : Dialog<EtoSparkFileExportPopUpResult>
    {
        /// <summary>
        /// This is null when DataContext is not of this view model type.
        /// </summary>
        private SparkFileExportPopUpViewModel _vm => DataContext as SparkFileExportPopUpViewModel;

        public EtoSparkFileExportPopUp(SparkFileExportPopUpViewModel vm)
        {
            DataContext = vm;
            Result = EtoSparkFileExportPopUpResult.DoNothing;
            Content = InitializeContent();
            Title = _vm.Title;
        }

        private Control InitializeContent()
        {
            var okButton = UIGeneralAssemblyMethods.GetButton("Ok");
            okButton.Click += (o, e) =>
            {
                if(_vm.FileExists == true)
                {
                    Result = EtoSparkFileExportPopUpResult.Override;
                }
                else
                {

                    Result = EtoSparkFileExportPopUpResult.DoNothing;
                }
                Close();
            };

            var messageLabel = UIGeneralAssemblyMethods.GetLabel(_vm.Message,true, false, null);
            messageLabel.TextAlignment = TextAlignment.Center;
            messageLabel.Wrap = WrapMode.Word;

            return UIGeneralAssemblyMethods.GetGenericPopupLayout(messageLabel, okButton);
        }

    }
}
