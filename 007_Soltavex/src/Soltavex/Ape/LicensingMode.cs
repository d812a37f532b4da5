/*
 * Lets the user pick a license type from three radio options and then apply it. The constructor
 * snapshots ApeUserInfo into private properties, fills in default country and industry values, and
 * passes the values to UIHelpers.GetApeUserInfoDialogs. It registers a Closed handler that writes
 * the snapshot back through ApeUserInfo.SetNewValues. Both buttons close the dialog first, so that
 * write-back happens before Back opens RunningMode or Fetch sets the plug-in's license mode from
 * the selected index.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.PlugIns;
using Rhino.UI;
using Soltavex.Ape.Helpers;
using Soltavex.Ape.UI;
using System;
using System.Collections.Generic;

namespace Soltavex.Ape
{
    [System.Runtime.InteropServices.Guid("485DD0E2-3305-4FEE-A3CC-D44F132880E6")]
    public class LicensingMode : Dialog<DialogResult>
    {
        /// <summary>
        /// These values are captured once in the constructor and written back unchanged, apart from
        /// the country and industry defaults, when the dialog closes.
        /// </summary>
        Guid userID { get; set; }
        string userFirst { get; set; }
        string userLast { get; set; }
        string userEmail { get; set; }
        string userOrg { get; set; }
        string userAddress { get; set; }
        string userCountry { get; set; }

        LicenseMode licenseMode { get; set; }
        IndustryUser industry { get; set; }

        private Button goBack;
        private Button fetchZoo;
        private Eto.Forms.RadioButtonList radio;
        /// <summary>
        /// Evaluation days reported by VersionManager, clamped at zero. For example, -3 becomes 0.
        /// </summary>
        int days;
        ApeUserInfo userInfo;

        // The combo box
        public DropDown dropLayout { get; set; }

        // Use the constructor to create the UI elements
        public LicensingMode()
        {

            Resizable = true;
            Result = DialogResult.Cancel;
            Title = PromptMessages.licen_License_PurchasedMode;
            Icon = Icon.FromResource("Soltavex.Ape.Resources.220727_Ape_logo_notransparency-01.ico");

            MinimumSize = new Size(360, 570);
            Padding = UIStyles.licensingDialoguePadding;
            BackgroundColor = UIStyles.layout_Background;
            // If/when we support opening this dialog when the Rhino
            // main window is not visible (e.g. Revit), this will need
            // to be changed...
            if (SoltavexApePlugIn.Instance.PluginLoaded)
            {
                Owner = RhinoEtoApp.MainWindow;
            }
            else
            {
                Topmost = true;
            }

            bool fontMessageInArial = false;
            // Only the out value is kept. The bool result is discarded.
            VersionManager.IsInEvaluation(out days);
            if (days < 0)
                days = 0;


            userInfo = ApeUserInfo.Instance;

            userID = userInfo.ID;
            userFirst = userInfo.FirstName;
            userLast = userInfo.LastName;
            userEmail = userInfo.UserEmail;
            userOrg = userInfo.UserOrganisation;
            userAddress = userInfo.UserAddress;
            userCountry = userInfo.UserCountry;

            licenseMode = userInfo.UserLicenseType;
            industry = userInfo.Industry;


            // An empty stored country is replaced with the default-country prompt text, and that
            // text is later written back on close.
            if (userCountry == "" || userCountry == string.Empty)
                userCountry = PromptMessages.licen_Activatiob_Drop_DefaultCountry;

            if (industry.ToString() == string.Empty) 
                industry = IndustryUser.NoSelection;


            UIHelpers.GetApeUserInfoDialogs(userID, userFirst, userLast, userEmail, userOrg, userAddress, userCountry, licenseMode, industry);
            // Runs on every close path, including both buttons, because each of them calls Close.
            this.Closed += (o, e) => { ApeUserInfo.SetNewValues(userID, userFirst, userLast, userEmail, userOrg, userAddress, userCountry, licenseMode, industry); };


            Font largeFont = new Font("sans-serif", 12f, FontStyle.None, FontDecoration.None);


            // Create some labels to display information

            Label header = UIGeneralAssemblyMethods.GetLabel(PromptMessages.licen_License_Header_Types, fontMessageInArial, false, "");
            header.Font = largeFont;
            int _padding = 30;
            Label desc = UIGeneralAssemblyMethods.GetLabel(PromptMessages.licen_License_Description_Types, fontMessageInArial, false, "");

            Button buttonBack = UIGeneralAssemblyMethods.GetButton(PromptMessages.licen_Licensing_Button_Back, fontMessageInArial);
            Button buttonZoo = UIGeneralAssemblyMethods.GetButton(PromptMessages.licen_Licensing_Button_Fetch, fontMessageInArial);
            // Starts disabled. It is enabled below when a selection is preset, or later by
            // OnOptionSelection.
            buttonZoo.Enabled = false;

            StackLayout horizontalStack = UIGeneralAssemblyMethods.GetHorizontalStack(new List<Control>() { buttonBack, buttonZoo }, _padding);


            Eto.Forms.RadioButtonList radioButtonList = new Eto.Forms.RadioButtonList()
            {
                DataStore = new List<string> { PromptMessages.licen_License_Radio_opt1 , PromptMessages.licen_License_Radio_opt2, PromptMessages.licen_License_Radio_opt3 },
                Orientation = Orientation.Vertical,
            };
            radio = radioButtonList;

            // A user who already has a license gets the option matching the stored LicenseMode
            // setting preselected: Designer maps to 0, Creator to 1, Educational to 2, and
            // Internal also to 1. If the setting is missing, nothing is preselected and Fetch
            // stays disabled until the user picks an option.
            if (licenseMode != LicenseMode.NoLicense)
            {
                if (SoltavexApePlugIn.Instance.Settings.TryGetEnumValue<LicenseMode>("LicenseMode", out LicenseMode mode))
                {
                    if (mode == LicenseMode.Designer)
                        radioButtonList.SelectedIndex = 0;
                    if (mode == LicenseMode.Creator)
                        radioButtonList.SelectedIndex = 1;
                    if (mode == LicenseMode.Educational)
                        radioButtonList.SelectedIndex = 2;
                    if (mode == LicenseMode.Internal)
                        radioButtonList.SelectedIndex = 1;

                    buttonZoo.Enabled = true;
                }
            }
            else
            {
                // Users with no license start on the second option with Fetch already enabled.
                radioButtonList.SelectedIndex = 1;
                buttonZoo.Enabled = true;
            }

            
            // The null rows act as flexible spacers between the logo, the text block, the radio
            // list and the buttons.
            var layout = new TableLayout()
            {
                Padding = UIStyles.CONTENT_PADDING,
                Spacing = UIStyles.layout_Spacing,
                Rows = 
                { 
                    CommonComponents.apeLogoModals,
                    null,
                    header,
                    desc,
                    radioButtonList,
                    null,
                    new TableRow(new TableCell(horizontalStack)) ,
                    null
                }
            };
            layout.Width = 360;

            // store the controls so the event handlers can modify them
            goBack = buttonBack;
            fetchZoo = buttonZoo;
            // let controls wire their own events
            InitializeComponents();

            Content = layout;
        }
        /// <summary>
        /// Wire up all the events
        /// </summary>
        void InitializeComponents()
        {
            goBack.Click += OnGoBack;
            fetchZoo.Click += FetchLicenseZoo;
            radio.SelectedIndexChanged += OnOptionSelection;
        }

        private void OnGoBack(object sender, EventArgs e)
        {
            // Closes first, which triggers the Closed write-back, then blocks on the RunningMode
            // modal.
            Close();
            RunningMode running = new RunningMode();
            running.ShowModal(RhinoEtoApp.MainWindow);
              
        }

        /// <summary>
        /// Enable the fetch button once an option is selected
        /// </summary>
        void OnOptionSelection(object sender, EventArgs e)
        {
            // Any selection change enables Fetch. Nothing disables it again.
            fetchZoo.Enabled = true;
        }

        void FetchLicenseZoo(object sender, EventArgs e)
        {
            // Closes before applying the mode, so the user info write-back happens first. Index 0
            // maps to Designer, 1 to Creator and 2 to Educational, and any other index sets no
            // mode. A preselected Internal user who fetches without changing the selection becomes
            // Creator.
            Close();
            if (radio.SelectedIndex == 0)
            {
                SoltavexApePlugIn.SetLicenseMode(LicenseMode.Designer, true);
            }
            else if (radio.SelectedIndex == 1)
            {
                SoltavexApePlugIn.SetLicenseMode(LicenseMode.Creator, true);
            }
            else if (radio.SelectedIndex == 2)
            {
                SoltavexApePlugIn.SetLicenseMode(LicenseMode.Educational, true);
            }
        }
    }
}
