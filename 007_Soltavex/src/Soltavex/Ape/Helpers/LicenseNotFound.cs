/*
 * Shows a dialog when no license is found and offers four ways to go on: retry the license fetch,
 * open the Rhino accounts link to manage licenses, go back to the running-mode choice, or continue
 * without a license. The constructor builds the buttons, keeps them in fields and then calls
 * InitializeComponents to attach their click handlers. Every action closes this dialog. All of
 * them except the accounts link set the result to Ok; otherwise it stays Cancel.
 */
using Eto.Drawing;
using Eto.Forms;
using Soltavex.Ape.UI;
using Rhino.UI;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Soltavex.Ape.Helpers
{
    [Guid("02EA2DAB-E027-4AB6-99D1-31215684FCFE")]
    public class LicenseNotFound : Dialog<DialogResult>
    {

        /// <summary>
        /// These four fields keep the buttons built in the constructor so InitializeComponents can
        /// attach their handlers.
        /// </summary>
        private Button manageZoo;
        private Button goBack;
        private Button runFree;
        private Button tryAgain;

        public DropDown dropLayout { get; set; }
        int days;

        public LicenseNotFound()
        {
            Resizable = true;
            Result = DialogResult.Cancel;
            Title = PromptMessages.licen_notFound_Title_NoLicense;
            Icon = Icon.FromResource("Soltavex.Ape.Resources.220727_Ape_logo_notransparency-01.ico");
            MinimumSize = new Size(360, 570);
            Padding = UIStyles.licensingDialoguePadding;
            BackgroundColor = UIStyles.layout_Background;

            // When the plug-in is loaded, the dialog is owned by Rhino's main window. Otherwise it
            // has no owner and is made topmost instead, so it stays in front.
            if (SoltavexApePlugIn.Instance.PluginLoaded)
            {
                Owner = RhinoEtoApp.MainWindow;
            }
            else
            {
                Topmost = true;
            }

            bool visible = false;
            Font defaultFont = new Font("sans-serif", 12);
            int buttonHeight = 30;

            Label messageAccount = UIGeneralAssemblyMethods.GetLabel(PromptMessages.licen_License_Header_Zoo, visible, false, ""); messageAccount.Font = defaultFont;
            Label messageAccountDescription = UIGeneralAssemblyMethods.GetLabel(PromptMessages.licen_License_Description_Zoo, visible, false, "");
            Button buttonTryAgain = UIGeneralAssemblyMethods.GetButton(PromptMessages.licen_notFound_Button_TryAgain, visible);
            Button buttonManageZoo = UIGeneralAssemblyMethods.GetButton(PromptMessages.licen_notFound_Button_ManageZoo, visible);
            Button buttonBack = UIGeneralAssemblyMethods.GetButton(PromptMessages.licen_Licensing_Button_Back, visible);
            Button buttonGoFree = UIGeneralAssemblyMethods.GetButton(PromptMessages.licen_notFound_Button_RunFree, visible);

            // The back and run-free buttons share one horizontal row 30 units high, below the
            // retry and accounts buttons.
            StackLayout doubleButtonStack = UIGeneralAssemblyMethods.GetHorizontalStack(new List<Control>() { buttonBack, buttonGoFree }, buttonHeight);

            TableLayout layout = new TableLayout();

            layout.Padding = UIStyles.CONTENT_PADDING;
            layout.Spacing = UIStyles.layout_Spacing;

            layout.Rows.Add(CommonComponents.apeLogoModals);
            // The null rows are empty rows between the logo, the message and the buttons, and
            // after the last button row.
            layout.Rows.Add(null);
            layout.Rows.Add(messageAccount);
            layout.Rows.Add(messageAccountDescription);
            layout.Rows.Add(null);
            layout.Rows.Add(buttonTryAgain);
            layout.Rows.Add(buttonManageZoo);
            layout.Rows.Add(doubleButtonStack);
            layout.Rows.Add(null);

            layout.Width = 360;

            manageZoo = buttonManageZoo;
            goBack = buttonBack;
            runFree = buttonGoFree;
            tryAgain = buttonTryAgain;

            // This must run after the four fields are assigned above, or attaching the handlers
            // would hit null references.
            InitializeComponents();

            Content = layout;
        }

        private void InitializeComponents()
        {
            manageZoo.Click += ManageZooLicenses;
            goBack.Click += GoBackRunningMode;
            runFree.Click += RunFreeMode;
            tryAgain.Click += RetryFetch;

        }

        /// <summary>
        /// Closes this dialog and marks the result Ok before asking the plug-in to fetch the
        /// license again, so the retry starts after Close has been called.
        /// </summary>
        private void RetryFetch(object sender, EventArgs e)
        {
            Close();
            Result = DialogResult.Ok;
            SoltavexApePlugIn.Instance.RetryFetchLicense();

        }

        /// <summary>
        /// Opens the accounts link through the Eto application and closes the dialog without
        /// setting a result, so it reports Cancel.
        /// </summary>
        private void ManageZooLicenses(object sender, EventArgs e)
        {
            Application.Instance.Open(PromptMessages.etoLicensing_RhinoAccountsLink);
            Close();
        }

        /// <summary>
        /// After closing, this opens a new RunningMode dialog modally over Rhino's main window, so
        /// the user picks a mode again.
        /// </summary>
        private void GoBackRunningMode(object sender, EventArgs e)
        {
            Close();
            Result = DialogResult.Ok;

            new RunningMode().ShowModal(RhinoEtoApp.MainWindow);
        }

        /// <summary>
        /// Sets the plug-in to the NoLicense mode before closing with Ok.
        /// </summary>
        private void RunFreeMode(object sender, EventArgs e)
        {
            SoltavexApePlugIn.SetLicenseMode(LicenseMode.NoLicense, true);
            Result = DialogResult.Ok;
            Close();
        }

    }
}
