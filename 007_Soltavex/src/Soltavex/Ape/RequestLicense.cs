/*
 * Shows a form that collects a user's name, email, organisation, address, country and industry,
 * and uses them to request a trial license. The constructor loads the stored values from
 * ApeUserInfo.Instance into private fields, fills the controls from them, and wires handlers that
 * copy edits back into those fields as the user types or changes a selection. The Request button
 * is enabled only while the required name and email boxes pass their checks. Clicking it checks
 * the email again, sends the request, switches the plugin to trial mode, saves the fields and
 * replaces this dialog with a confirmation. Back saves the fields and reopens the mode-selection
 * dialog instead.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using Soltavex.Ape.Helpers;
using Soltavex.Ape.UI;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System;
using Soltavex.Ape.CommonUtils;

namespace Soltavex.Ape
{
    [Guid("580CE715-D3C1-4B0C-ACEF-6A12E8399E8A")]
    public class RequestLicense : Dialog<DialogResult>
    {
        #region Properties / Variables

        public const string EMAIL_KEY = "License_email";
        public const string UPDATESWANTED_KEY = "UpdatesWanted";

        // Layout Variables
        private TextBox FirstNameTB, LasttNameTB, EmailTB;
        private DropDown DropIndustry;

        private Button buttonBack;
        private Button buttonRequest;

        /// <summary>
        /// These fields hold the working copy of the user's details. Handlers update them, and
        /// GoBack or RequestLicenseClick write them back through ApeUserInfo.SetNewValues.
        /// </summary>
        private Guid userID { get; set; }
        private string userFirst { get; set; }
        private string userLast { get; set; }
        private string userEmail { get; set; }
        private string userOrg { get; set; }
        public string userAddress { get; set; }
        private string userCountry { get; set; }
        /// <summary>
        /// Loaded from the stored license type, but neither save path passes it on; both pass
        /// SoltavexApePlugIn.ApeLicense.Mode instead.
        /// </summary>
        private LicenseMode featureBundle { get; set; }

        private IndustryUser industry { get; set; }

        private Regex checkEmail { get; } = new Regex(@"^(?i)[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.(?i)[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?$");

        /// <summary>
        /// Bool flag for checking if all needed textboxes are filled, or buttons can be enabled
        /// </summary>
        private bool filledCheck;

        /// <summary>
        /// List of textboxes that are required to be filled - to proceed to next state of dialog
        /// </summary>
        private List<TextBox> requiredFields;

        #endregion Properties / Variables

        public RequestLicense()
        {
            Resizable = true;
            // No handler in this class changes Result, so it stays Cancel whichever button closes
            // the dialog.
            Result = DialogResult.Cancel;
            Title = PromptMessages.licen_Request_Title;

            // Tab icon for the Eto dialoge - works in Rhino
            Icon = Icon.FromResource("Soltavex.Ape.Resources.220727_Ape_logo_notransparency-01.ico");

            WindowStyle = WindowStyle.Default;

            //// Set size of the dialog
            MinimumSize = new Size(360, 570);
            Height = -1; // auto height

            // Dialog background colour
            BackgroundColor = UIStyles.layout_Background;

            // When the plugin is loaded the dialog is owned by Rhino's main window; otherwise it
            // is only kept on top.
            if (SoltavexApePlugIn.Instance.PluginLoaded)
            {
                Owner = RhinoEtoApp.MainWindow;
            }
            else
            {
                Topmost = true;
            }

            bool buttonStyle = false; // consistency in design

            // If evaluation is -1 then activate evaluation with default value of 0 days.
            VersionManager.IsInEvaluation(out int evaluationDays);
            if (evaluationDays < 0)
            {
                evaluationDays = 0;
            }

            ApeUserInfo userInfo = ApeUserInfo.Instance;
            userID = userInfo.ID;
            userFirst = userInfo.FirstName;
            userLast = userInfo.LastName;
            userEmail = userInfo.UserEmail;
            userOrg = userInfo.UserOrganisation;
            userAddress = userInfo.UserAddress;
            userCountry = userInfo.UserCountry;
            featureBundle = userInfo.UserLicenseType;

            industry = userInfo.Industry;
            // Check for default values if not yet stored
            if (userCountry == "" || userCountry == string.Empty)
            {
                // Both checks test for the empty string, so a null stored country is not replaced
                // and reaches the dropdown's SelectedKey as null.
                userCountry = PromptMessages.licen_Activatiob_Drop_DefaultCountry;
            }
            // The flag is reused further down to choose the industry dropdown's starting
            // selection.
            bool noIndustry = industry.ToString() == "" || industry.ToString() == string.Empty;
            if (noIndustry)
            {
                industry = IndustryUser.NoSelection;
            }

            #region Testing
            UIHelpers.GetApeUserInfoDialogs(userID, userFirst, userLast, userEmail, userOrg, userAddress, userCountry, featureBundle, industry);
            #endregion Testing


            #region Components Layout of the dialogue

            Label headerLabel = UIGeneralAssemblyMethods.GetLabel(PromptMessages.licen_Request_Header, buttonStyle);
            headerLabel.TextAlignment = TextAlignment.Center;
            Label spacer = UIGeneralAssemblyMethods.GetLabel("", buttonStyle);

            Label topRowLabel01 = UIGeneralAssemblyMethods.GetLabel(PromptMessages.etoLicensing_EvaluationLabelFirst, buttonStyle);
            Label topRowLabel02 = UIGeneralAssemblyMethods.GetLabel(PromptMessages.etoLicensing_EvaluationLabelLast, buttonStyle);
            StackLayout topLayout = UIGeneralAssemblyMethods.GetHorizontalStack(new List<Control> { topRowLabel01, topRowLabel02 }, 10);

            // ?? "" keeps null stored names out of the text boxes. The email box below gets the
            // raw value, and a null email shows placeholder text instead.
            TextBox actTBFirst = UIGeneralAssemblyMethods.GetTextBox(userFirst ?? "", buttonStyle);
            FirstNameTB = actTBFirst;
            TextBox actTBLast = UIGeneralAssemblyMethods.GetTextBox(userLast ?? "", buttonStyle);
            LasttNameTB = actTBLast;
            StackLayout topLayoutTB = UIGeneralAssemblyMethods.GetHorizontalStack(new List<Control> { actTBFirst, actTBLast }, 10);

            Label topRowLabel03 = UIGeneralAssemblyMethods.GetLabel(PromptMessages.etoLicensing_EvaluationLabelEmail, buttonStyle);
            topRowLabel03.TextAlignment = TextAlignment.Left;
            TextBox actTBEmail = UIGeneralAssemblyMethods.GetTextBox(userEmail, buttonStyle);
            if (userEmail == null)
            {
                actTBEmail.PlaceholderText = "someone@mail.example";
            }
            EmailTB = actTBEmail;

            Label topRowLabel04 = UIGeneralAssemblyMethods.GetLabel(PromptMessages.etoActivation_Org, buttonStyle);
            topRowLabel04.TextAlignment = TextAlignment.Left;
            TextBox actTBOrg = UIGeneralAssemblyMethods.GetTextBox(userOrg ?? "", buttonStyle);
            // Organisation and address are optional, so their KeyUp handlers only copy the text
            // into the fields that the save calls read.
            actTBOrg.KeyUp += (object o, KeyEventArgs e) =>
            {
                userOrg = actTBOrg.Text;
            };

            Label topRowLabel05 = UIGeneralAssemblyMethods.GetLabel(PromptMessages.etoActivation_Address, buttonStyle);
            topRowLabel05.TextAlignment = TextAlignment.Left;
            TextArea actTBAddress = UIGeneralAssemblyMethods.GetTextBoxMultiline(userAddress ?? "", buttonStyle);
            actTBAddress.Height = 44;
            actTBAddress.KeyUp += (object o, KeyEventArgs e) =>
            {
                userAddress = actTBAddress.Text;
            };

            Label country = UIGeneralAssemblyMethods.GetLabel(PromptMessages.etoActivation_Country, buttonStyle);
            country.TextAlignment = TextAlignment.Left;
            DropDown actDropCountry = UIGeneralAssemblyMethods.GetCountryListDropdown();
            actDropCountry.SelectedKey = userCountry;
            // The initial SelectedKey is assigned before this handler is attached, so only user
            // changes update userCountry.
            actDropCountry.SelectedKeyChanged += (object o, EventArgs e) =>
            {
                userCountry = actDropCountry.SelectedKey;
            };

            
            Label industryLabel = UIGeneralAssemblyMethods.GetLabel(PromptMessages.licen_Request_Drop_IndustryLabel, buttonStyle);
            DropDown industryDropdwn = new DropDown();

            industryDropdwn.DataStore = Enum.GetNames(typeof(IndustryUser));
            IndustryUser indrustryType = IndustryUser.AEC;
            // This replaces the enum-name list assigned just above, so only the description list
            // is shown.
            industryDropdwn.DataStore = UIGeneralAssemblyMethods.GetEnumDescription(indrustryType);
            DropIndustry = industryDropdwn;
            if (noIndustry)
            {
                // With no stored industry, the dropdown starts at the fixed index 17 rather than
                // at an enum value.
                industryDropdwn.SelectedIndex = 17;
            }
            else
            {
                // The enum value is used directly as a list index, and UpdateIndustryDropdown
                // casts the index back. This only holds while the description list follows the
                // enum's declaration order with no gaps.
                industryDropdwn.SelectedIndex = (int)industry;
            }
            // Attached after the initial SelectedIndex is set, so setting up the selection does
            // not overwrite industry.
            DropIndustry.SelectedIndexChanged += UpdateIndustryDropdown;

            Button backButton = UIGeneralAssemblyMethods.GetButton(PromptMessages.licen_Request_Button_Back, true);
            buttonBack = backButton;
            backButton.Click += GoBack;
            requiredFields = new List<TextBox> { actTBFirst, actTBLast, actTBEmail};

            // The Request button's starting state follows whether the prefilled first name, last
            // name and email already pass the filled check.
            filledCheck = UIGeneralAssemblyMethods.TextBoxFilledCheck(requiredFields);
            Button buttonREQ = UIGeneralAssemblyMethods.GetButton(PromptMessages.licen_Request_Button_Req, true);
            buttonRequest = buttonREQ;
            if (filledCheck)
            {
                buttonRequest.Enabled = true;
            }
            else
            {
                buttonRequest.Enabled = false;
            }

            StackLayout buttonLayout = UIGeneralAssemblyMethods.GetHorizontalStack(new List<Control> { backButton, buttonREQ }, 10);

            DynamicLayout dynamic = UIGeneralAssemblyMethods.GetDynamicLayout(new List<Control> { CommonComponents.apeLogoModals, headerLabel, spacer, topLayout, topLayoutTB, topRowLabel03, actTBEmail, topRowLabel04, actTBOrg, topRowLabel05, actTBAddress, country, actDropCountry, industryLabel, industryDropdwn, buttonLayout }, 30, UIStyles.layout_Spacing);

            // Must run after FirstNameTB, LasttNameTB, EmailTB and buttonRequest are assigned,
            // because it subscribes to their events.
            AddButtonFunctions();
            #endregion Buttons and Components Layout

            Content = dynamic;
        }

        #region Private methods

        /// <summary>
        /// Closes this dialog, saves the current field values with the plugin's present license
        /// mode, then shows the mode-selection dialog modally over Rhino's main window.
        /// </summary>
        private void GoBack(object sender, EventArgs e)
        {
            Close();
            ApeUserInfo.SetNewValues(userID, userFirst, userLast, userEmail, userOrg, userAddress, userCountry, SoltavexApePlugIn.ApeLicense.Mode, industry);
            new RunningMode().ShowModal(RhinoEtoApp.MainWindow);
        }

        private void AddButtonFunctions()
        {
            FirstNameTB.KeyUp += checkFirstNameBox;
            LasttNameTB.KeyUp += checkLastNameBox;
            EmailTB.KeyUp += checkEmailBox;
            // Clicking the email box clears the example placeholder so it cannot be mistaken for
            // entered text.
            EmailTB.MouseDown += (object o, MouseEventArgs e) =>
            {
                EmailTB.PlaceholderText = null;
            };

            // Only recolours the text: opaque black when the regex matches, opaque red otherwise.
            // It does not touch the button or the stored email.
            EmailTB.TextInput += (object o, TextInputEventArgs e) =>
            {
                if (checkEmail.IsMatch(EmailTB.Text))
                {
                    EmailTB.TextColor = Color.FromArgb(0, 0, 0, 255);
                }
                else
                {
                    EmailTB.TextColor = Color.FromArgb(255, 0, 0, 255);
                }
            };
            // On leaving the box only a matching address is stored; an invalid one leaves
            // userEmail at its previous value.
            EmailTB.LostFocus += (object o, EventArgs e) =>
            {
                if (checkEmail.IsMatch(EmailTB.Text))
                {
                    userEmail = EmailTB.Text;
                }
            };
            buttonRequest.Click += RequestLicenseClick;
        }

        /// <summary>
        /// Stores the first name on every key release and recomputes the filled check over all
        /// three required boxes, so clearing any of them disables Request.
        /// </summary>
        private void checkFirstNameBox(object sender, KeyEventArgs e)
        {
            userFirst = FirstNameTB.Text;
            filledCheck = UIGeneralAssemblyMethods.TextBoxFilledCheck(requiredFields);
            if (filledCheck)
            {
                buttonRequest.Enabled = true;
            }
            else
            {
                buttonRequest.Enabled = false;

            }
        }

        /// <summary>
        /// Same as checkFirstNameBox, for the last-name box.
        /// </summary>
        private void checkLastNameBox(object sender, KeyEventArgs e)
        {
            userLast = LasttNameTB.Text;
            filledCheck = UIGeneralAssemblyMethods.TextBoxFilledCheck(requiredFields);
            if (filledCheck)
            {
                buttonRequest.Enabled = true;
            }
            else
            {
                buttonRequest.Enabled = false;

            }
        }

        /// <summary>
        /// Unlike the name handlers, this one sets the Request button from the email alone. A
        /// matching address enables it, recolours the text black and stores the address.
        /// </summary>
        private void checkEmailBox(object sender, KeyEventArgs e)
        {
            // The Trim test treats whitespace-only input as empty. For example "   " has length 3
            // but trims to 0, so the button is disabled.
            if (EmailTB.Text.Length > 0 && EmailTB.Text.Trim().Length != 0)
            {
                if (checkEmail.IsMatch(EmailTB.Text))
                {
                    EmailTB.TextColor = Color.FromArgb(0, 0, 0, 255);
                    buttonRequest.Enabled = true;
                    userEmail = EmailTB.Text;
                }
                else
                {
                    EmailTB.TextColor = Color.FromArgb(255, 0, 0, 255);
                    buttonRequest.Enabled = false;

                }
            }
            else
            {
                buttonRequest.Enabled = false;
            }
        }

        private void UpdateIndustryDropdown(object sender, EventArgs e)
        {
            // Casts the selected position back to the enum, using the same index-to-value mapping
            // as the initial selection.
            industry = (IndustryUser)DropIndustry.SelectedIndex;
        }

        /// <summary>
        /// Checks the email again at click time, because the button state can be out of date with
        /// the text. An invalid address only prints a message to Rhino's command line and leaves
        /// the dialog open.
        /// </summary>
        private void RequestLicenseClick(object sender, EventArgs e)
        {
            if (EmailTB.Text != null)
            {
                if (checkEmail.IsMatch(EmailTB.Text))
                {
                    userEmail = EmailTB.Text;
                    // Sends the typed names, the validated email, the plugin's Id and the user's
                    // ID as a string.
                    SoltavexServer.RequestTrialLicense(userFirst, userLast, userEmail, SoltavexApePlugIn.Instance.Id, userID.ToString());
                    SoltavexApePlugIn.SetLicenseMode(LicenseMode.Trial, true);
                    // Runs after SetLicenseMode, so the saved mode is whatever ApeLicense.Mode
                    // holds after that call.
                    ApeUserInfo.SetNewValues(userID, userFirst, userLast, userEmail, userOrg, userAddress, userCountry, SoltavexApePlugIn.ApeLicense.Mode, industry);
                    Close();
                    // The confirmation opens only after this dialog has closed. Its own Closed
                    // handler sets trial mode again.
                    new TrialAlreadyAdded(PromptMessages.licen_Request_Description_Confirmation, PromptMessages.licen_Request_Title_Confirmation, PromptMessages.licen_Request_Button_AddZoo).ShowModal(RhinoEtoApp.MainWindow);
                }
                else
                {
                    Rhino.RhinoApp.WriteLine("Please enter valid email address.");
                }
            }
            else
            {
                Rhino.RhinoApp.WriteLine("Please enter valid email address.");

            }
        }
        #endregion
    }
}
