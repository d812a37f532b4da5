/*
 * Builds a registration form whose boxes start from the values in the ApeUserInfo singleton. Event
 * handlers copy each edit into the private properties. The request button turns on only when the
 * first name, last name and email boxes have text and the email matches the pattern. On submit the
 * fields are packed into a UserInfo, sent with SoltavexServer.ActivateUserPlugin and saved through
 * ApeUserInfo.SetNewValues, and the dialog closes with Ok. In update mode the titles change, the
 * skip button is left out, and the server call gets true while the registered flag is left alone.
 */
using Eto.Drawing;
using Eto.Forms;
using Soltavex.Ape.UI;
using Rhino.UI;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

using Rhino;
using DialogResult = Eto.Forms.DialogResult;
using Label = Eto.Forms.Label;
using Soltavex.Ape.Helpers;
using Rhino.Runtime;
using Soltavex.Ape.CommonUtils;


namespace Soltavex.Ape
{
	[Guid("8AA7B6D0-234B-4F36-9351-CC8EB778D9BB")]
	public class RegisterPluginDialog : Dialog<DialogResult>
	{
		// user information
		private Guid userID { get; set; }
		private string userFirst { get; set; }
		private string userLast { get; set; }
		private string userEmail { get; set; }
		private string userOrg { get; set; }
		public string userAddress { get; set; }
		private string temp_userCountry { get; set; }
		private string userCountry { get; set; }
		private LicenseMode featureBundle { get; set; }
		private IndustryUser industry { get; set; }
		private bool isRegistered { get; set; }

		// settings
		TextBox FirstNameTB;
		TextBox LasttNameTB;
		TextBox EmailTB;
		DropDown DropCountry;
		DropDown DropIndustry;

		/// <summary>
		/// Checks email shape: a local part of letters, digits and allowed symbols, optionally
		/// split by single dots, then an @ and one or more dot-ended labels before a final label.
		/// Hyphens are allowed inside a label but not at its ends.
		/// </summary>
		Regex checkEmail = new Regex(@"^(?i)[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.(?i)[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?$");
		Button buttonBack;
		Button buttonRequest;
		/// <summary>
		/// Last result of the required-box check, recomputed on each key release in the name boxes.
		/// </summary>
		bool filledCheck;


		/// <summary>
		/// First name, last name and email boxes, in that order. These must all have text before
		/// the request button is enabled.
		/// </summary>
		List<TextBox> requiredFields;

		public const string EMAIL_KEY = "License_email";
		public const string UPDATESWANTED_KEY = "UpdatesWanted";
		/// <summary>
		/// When true, the dialog edits details already sent rather than making a first
		/// registration, and ActivateLicenseClick takes the update branch.
		/// </summary>
		private bool updateInfo;


		public RegisterPluginDialog(int daysRemaining, bool updateExistingInfo)
		{
			updateInfo = updateExistingInfo;
			Resizable = true;
			Result = DialogResult.Cancel;
			Title = PromptMessages.licen_License_ActivateTitle;
			if (updateExistingInfo)
			{
				Title = PromptMessages.licen_License_ActivateUpdate;
			}

			Icon = Eto.Drawing.Icon.FromResource("Soltavex.Ape.Resources.220727_Ape_logo_notransparency-01.ico");
			WindowStyle = WindowStyle.Default;
			MinimumSize = new Size(360, 570);
			Height = -1;
			BackgroundColor = UIStyles.layout_Background;


			// Check if Rhino window exists, if so owner is set to Rhino window. If no Rhino window (Mac) then sets topmost is true.
			bool check = SoltavexApePlugIn.Instance.PluginLoaded;
			if (check) { Owner = RhinoEtoApp.MainWindow; }
			else { Topmost = true; }

			bool useInterfaceColor = false;

			// set user ID
			ApeUserInfo apeUserInfo = ApeUserInfo.Instance;
			userID = apeUserInfo.ID;
			userFirst = apeUserInfo.FirstName;
			userLast = apeUserInfo.LastName;
			userEmail = apeUserInfo.UserEmail;
			userOrg = apeUserInfo.UserOrganisation;
			userAddress = apeUserInfo.UserAddress;
			userCountry = apeUserInfo.UserCountry;
			featureBundle = apeUserInfo.UserLicenseType;
			industry = apeUserInfo.Industry;
			if (userCountry == "" || userCountry == string.Empty) { userCountry = PromptMessages.licen_Activatiob_Drop_DefaultCountry; }
			// The industry counts as set only when its enum text is non-empty; otherwise it
			// becomes NoSelection, which ActivateLicenseClick leaves out of the request.
			bool industryIsSet = (industry.ToString() == "" || industry.ToString() == string.Empty) ? false : true;
			if (!industryIsSet) { industry = IndustryUser.NoSelection; }

			UIHelpers.GetApeUserInfoDialogs(userID,
											userFirst,
											userLast,
											userEmail,
											userOrg,
											userAddress,
											userCountry,
											featureBundle,
											industry);

			//Returns the drawing parts of the panel
			Label dialogTitleLb = UIGeneralAssemblyMethods.GetLabel(PromptMessages.etoLicensing_DialogTitle_Activation, useInterfaceColor);
			dialogTitleLb.TextAlignment = TextAlignment.Center;
			if (updateExistingInfo) { dialogTitleLb.Text = PromptMessages.licen_License_ActivateUpdate; }


			// Separator
			Label sep = UIGeneralAssemblyMethods.GetLabel(" ", useInterfaceColor);


			// FirstName and LastName fields
			Label firstNaLb = UIGeneralAssemblyMethods.GetLabel(PromptMessages.etoLicensing_EvaluationLabelFirst, useInterfaceColor);
			Label lastNaLb = UIGeneralAssemblyMethods.GetLabel(PromptMessages.etoLicensing_EvaluationLabelLast, useInterfaceColor);
			StackLayout firstLastNaLb = UIGeneralAssemblyMethods.GetHorizontalStack(new List<Control> { firstNaLb, lastNaLb }, 10);

			// A null name shows as an empty box, so TextBoxFilledCheck counts it as unfilled.
			TextBox actFirstName = UIGeneralAssemblyMethods.GetTextBox(userFirst ?? "", useInterfaceColor);
			FirstNameTB = actFirstName;
			TextBox actLastName = UIGeneralAssemblyMethods.GetTextBox(userLast ?? "", useInterfaceColor);
			LasttNameTB = actLastName;
			StackLayout nameStk = UIGeneralAssemblyMethods.GetHorizontalStack(new List<Control> { actFirstName, actLastName }, 10);

			// Email field
			Label actEmailLb = UIGeneralAssemblyMethods.GetLabel(PromptMessages.etoLicensing_EvaluationLabelEmail, useInterfaceColor);
			actEmailLb.TextAlignment = TextAlignment.Left;
			TextBox actTBEmail = UIGeneralAssemblyMethods.GetTextBox(userEmail, useInterfaceColor);
			if (userEmail == null)
			{
				actTBEmail.PlaceholderText = "user@mail.example";
			}
			EmailTB = actTBEmail;

			// Organization field
			Label actOrgLb = UIGeneralAssemblyMethods.GetLabel(PromptMessages.etoActivation_Org, useInterfaceColor);
			actOrgLb.TextAlignment = TextAlignment.Left;
			TextBox actTBOrg = UIGeneralAssemblyMethods.GetTextBox(userOrg ?? "", useInterfaceColor);
			// Organisation and address are saved on every key release, so the submit handler reads
			// what was last typed without looking at these controls.
			actTBOrg.KeyUp += delegate (object o, KeyEventArgs e)
								{
									userOrg = actTBOrg.Text;
								};

			// Address field
			Label actAddressLb = UIGeneralAssemblyMethods.GetLabel(PromptMessages.etoActivation_Address, useInterfaceColor);
			actAddressLb.TextAlignment = TextAlignment.Left;
			TextArea actTBAddress = UIGeneralAssemblyMethods.GetTextBoxMultiline(userAddress ?? "", useInterfaceColor);
			actTBAddress.Height = 44;
			actTBAddress.KeyUp += delegate (object o, KeyEventArgs e)
			{
				userAddress = actTBAddress.Text;
			};

			// Country field
			Label actCountryLb = UIGeneralAssemblyMethods.GetLabel(PromptMessages.etoActivation_Country, useInterfaceColor);
			actCountryLb.TextAlignment = TextAlignment.Left;
			DropDown actDropCountry = UIGeneralAssemblyMethods.GetCountryListDropdown();
			actDropCountry.SelectedKey = userCountry;
			// The selected dropdown key is written straight back as the country string sent on
			// submit.
			actDropCountry.SelectedKeyChanged += delegate (object o, EventArgs e)
									   {
										   userCountry = actDropCountry.SelectedKey;
									   };

			// Industry dropdwon field
			Label actIndustryLb = UIGeneralAssemblyMethods.GetLabel(PromptMessages.licen_Request_Drop_IndustryLabel, useInterfaceColor);
			// The item order must match the IndustryUser values, because SelectedIndex and the
			// enum are cast to each other in both directions (here and in UpdateIndustryDropdown).
			DropDown industryDropDown = new DropDown { DataStore = (UIGeneralAssemblyMethods.GetEnumDescription(IndustryUser.AEC)) };
			DropIndustry = industryDropDown;
			// When the industry is not set, the fixed index 17 is selected instead.
			if (industryIsSet) { industryDropDown.SelectedIndex = (int)industry; }
			else { industryDropDown.SelectedIndex = 17; }
			DropIndustry.SelectedIndexChanged += UpdateIndustryDropdown;

			// For example, 5 gives the skip prompt followed by "5 days remaining", while 1 or less
			// gives "last day". At 0 or below the button still shows "last day" but is disabled by
			// the check that follows.
			string skipText = daysRemaining > 1
				? $"{PromptMessages.licen_License_ActivateSkip} {daysRemaining} days remaining"
				: PromptMessages.licen_License_ActivateSkip + " last day";
			Button backButton = UIGeneralAssemblyMethods.GetButton(skipText, true);
			buttonBack = backButton;
			backButton.Click += Skip;
			if (daysRemaining <= 0)
			{
				backButton.Enabled = false;
			}
			requiredFields = new List<TextBox> { actFirstName, actLastName, actTBEmail };
			// Sets the starting enabled state, so prefilled details can be submitted at once
			// without typing.
			filledCheck = UIGeneralAssemblyMethods.TextBoxFilledCheck(requiredFields);

			// Email validation and submit button


			Button requestButton = UIGeneralAssemblyMethods.GetButton(PromptMessages.licen_License_Activate, true);
			if (updateExistingInfo) { requestButton.Text = PromptMessages.licen_License_ActivateUpdate; }
			buttonRequest = requestButton;
			if (filledCheck)
			{
				buttonRequest.Enabled = true;
			}
			else
			{
				buttonRequest.Enabled = false;
			}

			StackLayout actButtonsStk = UIGeneralAssemblyMethods.GetHorizontalStack(new List<Control> { backButton, requestButton }, 10);
			if (updateExistingInfo)
			{
				// In update mode the stack gets null in place of the skip button, so skipping is
				// not offered.
				actButtonsStk = UIGeneralAssemblyMethods.GetHorizontalStack(new List<Control> { null, requestButton }, 10);
			}


			//Returns all the drawing parts of the panel


			DynamicLayout layout = UIGeneralAssemblyMethods.GetDynamicLayout(new List<Control>() { CommonComponents.apeLogoModals,
																															dialogTitleLb,
																															sep,
																															firstLastNaLb,
																															nameStk,
																															actEmailLb,
																															actTBEmail,
																															actOrgLb,
																															actTBOrg,
																															actAddressLb,
																															actTBAddress,
																															actCountryLb,
																															actDropCountry,
																															actIndustryLb,
																															industryDropDown,
																															actButtonsStk }, 30, UIStyles.layout_Spacing);


			// Must run after FirstNameTB, LasttNameTB, EmailTB and buttonRequest are assigned,
			// because it attaches handlers to each of them.
			AddButtonFunctions();

			Content = layout;
		}

		private void Skip(object sender, EventArgs e)
		{
			// Ignore lets the caller tell a skip apart from a plain close, which keeps the Cancel
			// set in the constructor, and from a submit, which sets Ok.
			Result = DialogResult.Ignore;

			// Reminder dialogs are postponed before the window closes, so a skip also quiets later
			// prompts.
			VersionManager.SkipReminderDialogsUntilTomorrow();

			Close();
		}
		[Obsolete]
		private void GoBack(object sender, EventArgs e)
		{
			Close();
			ApeUserInfo.SetNewValues(userID, userFirst, userLast, userEmail, userOrg, userAddress, userCountry, SoltavexApePlugIn.ApeLicense.Mode, industry);
			new RunningMode().ShowModal(RhinoEtoApp.MainWindow);
		}

		private void AddButtonFunctions()
		{
			// Used to cease the buttonRequest button from being interactable if text boxes are not filled.
			FirstNameTB.KeyUp += checkFirstNameBox;
			LasttNameTB.KeyUp += checkLastNameBox;

			EmailTB.KeyUp += checkEmailBox;
			// Clicking the email box clears the placeholder so it does not linger next to typed
			// text.
			EmailTB.MouseDown += delegate (object o, MouseEventArgs e)
								 {
									 EmailTB.PlaceholderText = null;
								 };
			// Recolors while typing: black for a matching address, red otherwise. It does not
			// touch the button or the stored email.
			EmailTB.TextInput += delegate (object o, TextInputEventArgs e)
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
			// On leaving the box, only a matching address is kept. An invalid entry leaves the
			// earlier stored email in place.
			EmailTB.LostFocus += delegate (object o, EventArgs e)
								 {
									 if (checkEmail.IsMatch(EmailTB.Text))
									 {
										 userEmail = EmailTB.Text;
									 }
								 };


			buttonRequest.Click += ActivateLicenseClick;
		}

		/// <summary>
		/// Stores the name and then recomputes the enabled state from all three required boxes.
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
		private void checkEmailBox(object sender, KeyEventArgs e)
		{
			// Whitespace-only text fails the trimmed-length test, so "   " disables the button
			// without running the regex.
			if (EmailTB.Text.Length > 0 && EmailTB.Text.Trim().Length != 0)
			{
				if (checkEmail.IsMatch(EmailTB.Text))
				{
					EmailTB.TextColor = Color.FromArgb(0, 0, 0, 255);
					// Only a valid email is stored here. Otherwise the text turns red and the
					// button is disabled.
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
			industry = (IndustryUser)DropIndustry.SelectedIndex;
		}

		private void ActivateLicenseClick(object sender, EventArgs e)
		{
			// The email is checked again on submit because the button state depends on whichever
			// box was edited last.
			if (EmailTB.Text != null)
			{
				if (checkEmail.IsMatch(EmailTB.Text))
				{
					userEmail = EmailTB.Text;
					UserInfo userInformation = new UserInfo();
					userInformation.UserId = userID.ToString();
					// Only non-null values are copied, so a field never filled keeps the UserInfo
					// default.
					if (userFirst != null) { userInformation.FirstName = userFirst; }
					if (userLast != null) { userInformation.LastName = userLast; }
					if (userEmail != null) { userInformation.Email = userEmail; }
					if (userOrg != null) { userInformation.Organisation = userOrg; }
					if (userAddress != null) { userInformation.Address = userAddress; }
					if (userCountry != null) { userInformation.Country = userCountry; }

					if (industry != IndustryUser.NoSelection) { userInformation.Industry = industry.ToString(); }
					// An update resends the details with true and leaves the registered flag
					// alone. A first activation marks the user registered before sending with
					// false.
					if (updateInfo)
					{
						SoltavexServer.ActivateUserPlugin(userInformation, SoltavexApePlugIn.Instance.Id, HostUtils.DeviceId.ToString(), true);
					}
					else
					{
						ApeUserInfo.SetRegisteredStatus(true);
						SoltavexServer.ActivateUserPlugin(userInformation, SoltavexApePlugIn.Instance.Id, HostUtils.DeviceId.ToString(), false);

					}

					// Local values are saved with the plug-in's current license mode rather than
					// the featureBundle read at construction.
					ApeUserInfo.SetNewValues(userID, userFirst, userLast, userEmail, userOrg, userAddress, userCountry, SoltavexApePlugIn.ApeLicense.Mode, industry);
					Result = DialogResult.Ok;

					Close();
				}
				else
				{
					// For an invalid email a message goes to the Rhino command line, and the
					// dialog stays open for correction.
					RhinoApp.WriteLine("Please enter valid email address.");
				}
			}
			else
			{
				RhinoApp.WriteLine("Please enter valid email address.");
			}

		}
	}
}
