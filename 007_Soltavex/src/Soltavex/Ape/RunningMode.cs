/*
 * Presents the license-mode choice as three sections (trial, licensed and free), each with a
 * header, a description and its buttons, stacked in a single table. The constructor builds the
 * controls, keeps the five buttons in fields, disables the trial-request, trial-run and buy
 * buttons, and then attaches a click handler to each of the five. Of the enabled buttons, free run
 * switches the plugin to NoLicense and closes, and license run closes this dialog and opens
 * LicensingMode modally. The trial-run handler sets trial mode, the buy handler opens a link, and
 * the trial-request handler does nothing. RequestLicense's Back button returns to this dialog.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using Soltavex.Ape.UI;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System;

namespace Soltavex.Ape
{
    [Guid("B5ABFE5A-86E5-405F-9C0E-2A4C7FC5E431")]
    public class RunningMode : Dialog<DialogResult>
    {
        #region INIT
        // buttons for running modes
        private Button freeRun;
        private Button trialRun;
        private Button trialRequest;
        private Button licenseRun;
        private Button licenseBuy;

        public RunningMode()
        {
            Resizable = true;
            Result = DialogResult.Cancel;
            Title = PromptMessages.licen_License_ModeSelection;

            // Tab icon for the Eto dialoge 
            Icon = Icon.FromResource("Soltavex.Ape.Resources.220727_Ape_logo_notransparency-01.ico");

            // Set size of the dialog
            MinimumSize = new Size(360, 570);

            Padding = UIStyles.licensingDialoguePadding;

            // Owned by Rhino's main window when the plugin is loaded; otherwise it is kept on top.
            if (SoltavexApePlugIn.Instance.PluginLoaded)
            {
                Owner = RhinoEtoApp.MainWindow;
            }
            else
            {
                Topmost = true;
            }

            bool BUTTONSTYLE = false; // consistency in design

            #region Controls setup
            Font fontTitle = new Font("sans-serif", size: 12);

            Label headerTrialLabel = UIGeneralAssemblyMethods.GetLabel(PromptMessages.licen_RunMode_Header_Trial, BUTTONSTYLE, false, "");
            headerTrialLabel.Font = fontTitle;

            Label headerLicensedLabel = UIGeneralAssemblyMethods.GetLabel(PromptMessages.licen_RunMode_Header_Licensed, BUTTONSTYLE, false, "");
            headerLicensedLabel.Font = fontTitle;

            Label headerFreeLabel = UIGeneralAssemblyMethods.GetLabel(PromptMessages.licen_RunMode_Header_Free, BUTTONSTYLE, false, "");
            headerFreeLabel.Font = fontTitle;

            Label descriptionTrialLabel = UIGeneralAssemblyMethods.GetLabel(PromptMessages.licen_RunMode_Description_Trial, BUTTONSTYLE, false, "");
            Label descriptionFreeLabel = UIGeneralAssemblyMethods.GetLabel(PromptMessages.licen_RunMode_Description_Free, BUTTONSTYLE, false, "");
            Label descriptionLicensedLabel = UIGeneralAssemblyMethods.GetLabel(PromptMessages.licen_RunMode_Description_Licensed, BUTTONSTYLE, false, "");

            Button freeRunButton = UIGeneralAssemblyMethods.GetButton(PromptMessages.licen_RunMode_Button_FreeRun, BUTTONSTYLE);
            Button trialRequestButton = UIGeneralAssemblyMethods.GetButton(PromptMessages.licen_RunMode_Button_TrialRequest, BUTTONSTYLE);
            Button trialRunButton = UIGeneralAssemblyMethods.GetButton(PromptMessages.licen_RunMode_Button_TrialRun, BUTTONSTYLE);
            Button licensedBuyButton = UIGeneralAssemblyMethods.GetButton(PromptMessages.licen_RunMode_Button_LicensedBuy, BUTTONSTYLE);
            Button licensedRunButton = UIGeneralAssemblyMethods.GetButton(PromptMessages.licen_RunMode_Button_LicensedRun, BUTTONSTYLE);

            int HOR = 30;

            // The free-run row has a null first entry so that its single button lines up with the
            // second position of the two-button rows below.
            StackLayout sl0 = UIGeneralAssemblyMethods.GetHorizontalStack(new List<Control> { null, freeRunButton }, HOR);
            StackLayout sl1 = UIGeneralAssemblyMethods.GetHorizontalStack(new List<Control> { trialRequestButton, trialRunButton }, HOR);
            StackLayout sl2 = UIGeneralAssemblyMethods.GetHorizontalStack(new List<Control> { licensedBuyButton, licensedRunButton }, HOR);
            Label noInternetLabel = UIGeneralAssemblyMethods.GetLabel(PromptMessages.licen_cloudzoo_info, BUTTONSTYLE, false, "");

            TableLayout table = new TableLayout();
            table.Padding = UIStyles.CONTENT_PADDING;
            table.Spacing = UIStyles.layout_Spacing;
            table.Rows.Add(new TableRow(CommonComponents.apeLogoModals));
            // Null rows are added as empty rows between the logo and the three sections.
            table.Rows.Add(null);
            table.Rows.Add(headerTrialLabel);
            table.Rows.Add(descriptionTrialLabel);
            table.Rows.Add(sl1);
            table.Rows.Add(null);
            table.Rows.Add(headerLicensedLabel);
            table.Rows.Add(descriptionLicensedLabel);
            table.Rows.Add(sl2);
            table.Rows.Add(null);
            table.Rows.Add(headerFreeLabel);
            table.Rows.Add(descriptionFreeLabel);
            table.Rows.Add(sl0);
            table.Rows.Add(null);
            table.Rows.Add(noInternetLabel);

            table.Width = 360;

            // The local buttons are kept in fields so that TempDisableLicenseRequest and
            // InitializeComponents can reach them after layout.
            freeRun = freeRunButton;
            trialRun = trialRunButton;
            trialRequest = trialRequestButton;
            licenseRun = licensedRunButton;
            licenseBuy = licensedBuyButton;
            #endregion

            #region Layout

            // Disabling runs before the handlers are attached, and the handlers are still attached
            // to the disabled buttons. Setting Enabled back to true is therefore enough to make
            // any of them work.
            TempDisableLicenseRequest();

            InitializeComponents();

            Content = table;

            BackgroundColor = UIStyles.layout_Background;
            #endregion
        }

        /// <summary>
        /// Sub-optimal solution for now.
        /// </summary>
        private void TempDisableLicenseRequest()
        {
            // After this, free run and license run are the only clickable buttons.
            trialRequest.Enabled = false;
            licenseBuy.Enabled = false;
            trialRun.Enabled = false;
        }

        private void InitializeComponents()
        {
            freeRun.Click += modeFreeRun;
            trialRun.Click += modeTrialRun;
            trialRequest.Click += modeTrialRequest;
            licenseRun.Click += modeLicenseRun;
            licenseBuy.Click += modeLicenseBuy;
        }

        #endregion Layout

        #region Event functions

        /// <summary>
        /// Sets NoLicense mode and closes, so Result stays Cancel.
        /// </summary>
        private void modeFreeRun(object sender, EventArgs e) // Free Run
        {
            SoltavexApePlugIn.SetLicenseMode(LicenseMode.NoLicense, true);
            Close();
        }
        private void modeTrialRun(object sender, EventArgs e) // Trial Run
        {
            SoltavexApePlugIn.SetLicenseMode(LicenseMode.Trial, true);
            Close();
        }

        private void modeTrialRequest(object sender, EventArgs e) // Request trial
        {
        }

        private void modeLicenseRun(object sender, EventArgs e) // License Mode
        {
           
            // Closes this dialog before showing LicensingMode modally over Rhino's main window, so
            // the two are never open together.
            Close();
            LicensingMode le = new LicensingMode();
            le.ShowModal(RhinoEtoApp.MainWindow);
        }
        private void modeLicenseBuy(object sender, EventArgs e) // Buy license
        {
            // Hands the link text to the platform through Eto's Application.Open.
            Eto.Forms.Application.Instance.Open(PromptMessages.licen_RunMode_Button_BuyLink);
        }
        #endregion Event functions
    }
}
