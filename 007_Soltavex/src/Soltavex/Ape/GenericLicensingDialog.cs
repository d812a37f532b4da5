/*
 * Builds a licensing prompt whose text and buttons depend on the given category. It compares
 * category.Value against each static category's Value in a series of independent if blocks, not
 * else-if. Each matching block replaces _layout with a label plus button row from
 * GetGenericDialogLayout. If no block matches, the initial empty layout is shown. The button
 * handlers all close the dialog. Some first switch the plug-in to NoLicense mode or record today
 * as ReminderDate, and TryAgain first shows the RunningMode dialog modally.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.Collections;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Geometry;
using Rhino.Input.Custom;
using Rhino.PlugIns;
using Rhino.UI;
using Soltavex.Ape.Helpers;
using Soltavex.Ape.UI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Soltavex.Ape
{
    [System.Runtime.InteropServices.Guid("572D39AA-D576-47D8-8309-6B7F9BCCD292")]
    public class GenericLicensingDialog : Dialog<DialogResult>
    {
        public GenericLicensingDialog(EtoGenericPopupCategory category)
        {
            Resizable = true;
            Result = DialogResult.Cancel;
            // The title is the same message text that the chosen branch shows in its label.
            Title = category.Value;
            Icon = Icon.FromResource("Soltavex.Ape.Resources.220727_Ape_logo_notransparency-01.ico");
            WindowStyle = WindowStyle.Default;
            MinimumSize = new Size(360, 520);
            // In Eto, -1 means automatic height, so the window grows to fit the content but no
            // smaller than MinimumSize.
            Height = -1;

            // With the plug-in loaded, the dialog is parented to Rhino's main window. Otherwise it
            // is made Topmost so it does not end up hidden behind other windows.
            if (SoltavexApePlugIn.Instance.PluginLoaded)
            {
                Owner = RhinoEtoApp.MainWindow;
            }
            else
            {
                Topmost = true;
            }

            // Passed to every label and button helper below, selecting the same font option for
            // the whole dialog.
            bool fontMessageInArial = false;
            // Stays empty unless one of the category branches below assigns a layout.
            DynamicLayout _layout = new DynamicLayout();
                    
            // 0) NoLicense Mode && (1) (Cloud Zoo fetch no more licenses)
            if (category.Value == EtoGenericPopupCategory.NoLicense.Value ||
                category.Value == EtoGenericPopupCategory.AllLicensesInUse.Value ||
                category.Value == EtoGenericPopupCategory.AllLicensesInUseCloudZoo.Value)
            {

                // The NoLicense text is the default and is replaced only for the two all-in-use
                // categories, so the three categories share buttons but differ in message.
                Label noLicense = UIGeneralAssemblyMethods.GetLabel(PromptMessages.etoPopUps_NoLicense, fontMessageInArial);

                if (category.Value == EtoGenericPopupCategory.AllLicensesInUse.Value)
                    noLicense = UIGeneralAssemblyMethods.GetLabel(PromptMessages.etoPopUps_AllInUse, fontMessageInArial);
                else if (category.Value == EtoGenericPopupCategory.AllLicensesInUseCloudZoo.Value)
                    noLicense = UIGeneralAssemblyMethods.GetLabel(PromptMessages.etoPopUps_AllInUseZoo, fontMessageInArial);


                Button tryAgain = UIGeneralAssemblyMethods.GetButton(PromptMessages.etoPopUps_TryAgain, fontMessageInArial);
                tryAgain.Click += TryAgain;
                Button viewerMode = UIGeneralAssemblyMethods.GetButton(PromptMessages.etoPopUps_ContinueViewer, fontMessageInArial);
                viewerMode.Click += SetViewerMode;

                List<Control> buttonList = new List<Control> { tryAgain, viewerMode };
                _layout = UIGeneralAssemblyMethods.GetGenericDialogLayout(noLicense, buttonList);
            }

            // 2) Evalutation Mode
            if (category.Value == EtoGenericPopupCategory.EvaluationMode.Value)
            {

                Label evaluMode = UIGeneralAssemblyMethods.GetLabel(PromptMessages.etoPopUps_EvalMode, fontMessageInArial);

                Button buyLicense = UIGeneralAssemblyMethods.GetButton(PromptMessages.etoPopUps_BuyLicense, fontMessageInArial);
                buyLicense.Click += BuyLicense;
                Button continueButton = UIGeneralAssemblyMethods.GetButton(LicenseManager.etoPopUps_ContinueEval, fontMessageInArial);
                // Continue switches to NoLicense mode before closing, the same effect as the
                // viewer button.
                continueButton.Click += Continue; //continue

                List<Control> buttonList = new List<Control> { buyLicense, continueButton };
                _layout = UIGeneralAssemblyMethods.GetGenericDialogLayout(evaluMode, buttonList);
            }

            // 3) Evaluation expired
            if (category.Value == EtoGenericPopupCategory.EvaluationExpired.Value)
            {
                Label evaluExpired = UIGeneralAssemblyMethods.GetLabel(PromptMessages.etoPopUps_EvalExpired, fontMessageInArial);

                Button buyLicense = UIGeneralAssemblyMethods.GetButton(PromptMessages.etoPopUps_BuyLicense, fontMessageInArial);
                buyLicense.Click += BuyLicense; 
                Button viewerMode = UIGeneralAssemblyMethods.GetButton(PromptMessages.etoPopUps_ContinueViewer, fontMessageInArial);
                viewerMode.Click += SetViewerMode;

                List<Control> buttonList = new List<Control> { buyLicense, viewerMode };
                _layout = UIGeneralAssemblyMethods.GetGenericDialogLayout(evaluExpired, buttonList);
            }

            // 4) Evaluation expiring
            if (category.Value == EtoGenericPopupCategory.EvaluationExpiring.Value)
            {
                Label evaluExpiring = UIGeneralAssemblyMethods.GetLabel(LicenseManager.etoPopUps_EvalExpiring, fontMessageInArial);

                Button buyLicense = UIGeneralAssemblyMethods.GetButton(PromptMessages.etoPopUps_BuyLicense, fontMessageInArial);
                buyLicense.Click += BuyLicense;

                Button continueButton = UIGeneralAssemblyMethods.GetButton(LicenseManager.etoPopUps_ContinueEval, fontMessageInArial);
                // Subscribed before Continue, and handlers run in subscription order. ReminderDate
                // is therefore set to today before the mode change and Close.
                continueButton.Click += (o, e) =>
                {
                    SoltavexApePlugIn.Instance.Settings.SetDate("ReminderDate", DateTime.Today);
                }; 
                continueButton.Click += Continue; //continue

                List<Control> buttonList = new List<Control> { buyLicense, continueButton };
                _layout = UIGeneralAssemblyMethods.GetGenericDialogLayout(evaluExpiring, buttonList);
            }
            // 5) Developer or Designer has All licenses in use from the zoo
            if (category.Value == EtoGenericPopupCategory.AllLicensesInUseDesigner.Value)
            {
                // This branch and the next one show the same etoPopUps_AllInUseZooDesign text.
                // They differ in title and in the middle button and its handler.
                Label allInUseDesigner = UIGeneralAssemblyMethods.GetLabel(PromptMessages.etoPopUps_AllInUseZooDesign, fontMessageInArial);

                Button tryAgain = UIGeneralAssemblyMethods.GetButton(PromptMessages.etoPopUps_TryAgain, fontMessageInArial);
                tryAgain.Click += TryAgain;
                Button continueDev = UIGeneralAssemblyMethods.GetButton(PromptMessages.etoPopUps_ContinueDev, fontMessageInArial);
                continueDev.Click += ContinueDeveloper;
                Button viewerMode = UIGeneralAssemblyMethods.GetButton(PromptMessages.etoPopUps_ContinueViewer, fontMessageInArial);
                viewerMode.Click += SetViewerMode;

                List<Control> buttonList = new List<Control> { tryAgain, continueDev, viewerMode };
                _layout = UIGeneralAssemblyMethods.GetGenericDialogLayout(allInUseDesigner, buttonList);
            }
            // 6) Developer or Designer has All licenses in use from the zoo
            if (category.Value == EtoGenericPopupCategory.AllLicensesInUseDeveloper.Value)
            {
                // See the Designer branch above. Only the middle button's text and handler differ
                // here.
                Label allInUseDeveloper = UIGeneralAssemblyMethods.GetLabel(PromptMessages.etoPopUps_AllInUseZooDesign, fontMessageInArial);

                Button tryAgain = UIGeneralAssemblyMethods.GetButton(PromptMessages.etoPopUps_TryAgain, fontMessageInArial);
                tryAgain.Click += TryAgain;
                Button continueDev = UIGeneralAssemblyMethods.GetButton(PromptMessages.etoPopUps_ContinueDesigner, fontMessageInArial);
                continueDev.Click += ContinueDesigner;
                Button viewerMode = UIGeneralAssemblyMethods.GetButton(PromptMessages.etoPopUps_ContinueViewer, fontMessageInArial);
                viewerMode.Click += SetViewerMode;

                List<Control> buttonList = new List<Control> { tryAgain, continueDev, viewerMode };
                _layout = UIGeneralAssemblyMethods.GetGenericDialogLayout(allInUseDeveloper, buttonList);
            }
            // 7) Developer has fetched from the Developer Zoo and the licenses are about to expire
            if (category.Value == EtoGenericPopupCategory.LicensesAboutToExpire.Value)
            {
                Label aboutToExipire = UIGeneralAssemblyMethods.GetLabel(PromptMessages.etoPopUps_AboutToExpire, fontMessageInArial);

                Button quotation = UIGeneralAssemblyMethods.GetButton(PromptMessages.etoPopUps_Quotation, fontMessageInArial);
                quotation.Click += SendQuotation;
                Button contact = UIGeneralAssemblyMethods.GetButton(PromptMessages.etoPopUps_Contact, fontMessageInArial);
                contact.Click += Contact;
                Button ok = UIGeneralAssemblyMethods.GetButton(PromptMessages.etoPopUps_Ok, fontMessageInArial);
                // Same ordering as the evaluation-expiring branch: today is stored as
                // ReminderDate, then Continue sets NoLicense and closes.
                ok.Click += (o, e) =>
                {
                    SoltavexApePlugIn.Instance.Settings.SetDate("ReminderDate", DateTime.Today);
                };
                ok.Click += Continue; //continue

                List<Control> buttonList = new List<Control> { quotation, contact, ok };
                _layout = UIGeneralAssemblyMethods.GetGenericDialogLayout(aboutToExipire, buttonList);
            }

            // Whichever branch matched last determines the content, because the blocks are not
            // exclusive.
            Content = _layout;
        }

        // 1) Cloud Zoo fetch no more licenses
        private void TryAgain(object sender, EventArgs e)
        {
            // ShowModal blocks, so this dialog stays open behind RunningMode and closes only after
            // RunningMode returns.
            RunningMode running = new RunningMode();
            running.ShowModal(RhinoEtoApp.MainWindow);
            Close();
        }

        private void SetViewerMode(object sender, EventArgs e)
        {
            // Puts the plug-in into NoLicense (viewer) mode with the true flag, then closes.
            SoltavexApePlugIn.SetLicenseMode(LicenseMode.NoLicense, true);
            Close();
        }

        private void BuyLicense(object sender, EventArgs e)
        {
            // Only closes, leaving Result as Cancel. The same applies to ContinueDesigner,
            // ContinueDeveloper, Contact and SendQuotation below.
            Close();
        }

        private void Continue(object sender, EventArgs e)
        {
            // Has the same effect as SetViewerMode. It is used by the evaluation and
            // about-to-expire branches.
            SoltavexApePlugIn.SetLicenseMode(LicenseMode.NoLicense, true);
            Close();
        }

        private void ContinueDesigner(object sender, EventArgs e)
        {
            Close();
        }

        private void ContinueDeveloper(object sender, EventArgs e)
        {

            Close();
        }

        private void Contact(object sender, EventArgs e)
        {
            Close();
        }

        private void SendQuotation(object sender, EventArgs e)
        {
            Close();
        }
    }
}
