/*
 * Collects a first name, last name and email for a trial license request. The three textboxes are
 * two-way bound to properties whose setters rerun EnableRequestButton. The request button is
 * enabled only when both names are set and the email matches RegexEmail. RegisterTrial checks the
 * email again, sends the request through SoltavexServer with the plug-in id and user ID, and sets
 * the license mode to Trial. It then replaces itself with ApeEnterLicenseKey, which shows the
 * address the key was sent to.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using Eto.Drawing;
using Eto.Forms;
using Soltavex.Ape.CommonUtils;
using Soltavex.Ape.UI;
using Rhino.UI;

namespace Soltavex.Ape
{
    [System.Runtime.InteropServices.Guid("3CEB20B4-6C2F-4F8C-8BE3-5D58EC75C75C")]
    public class ApeRequestTrial : ApeLicensingDialogBase, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private string tempFirstName;
        private string tempLastName;
        private string tempEmail;
        /// <summary>
        /// The shared user info instance supplies the ID sent with the trial request.
        /// </summary>
        readonly ApeUserInfo userInfo = ApeUserInfo.Instance;
        public string FirstName
        {
            get { return tempFirstName; }
            set
            {
                // Each setter skips equal values, which ends the binding round trip, and reruns
                // the button check after notifying the binding.
                if (tempFirstName != value)
                {
                    tempFirstName = value;
                    OnPropertyChanged();
                    EnableRequestButton();
                }
            }
        }
        public string LastName
        {
            get { return tempLastName; }
            set
            {
                if (tempLastName != value)
                {
                    tempLastName = value;
                    OnPropertyChanged();
                    EnableRequestButton();
                }
            }
        }
        public string Email
        {
            get { return tempEmail; }
            set
            {
                if (tempEmail != value)
                {
                    tempEmail = value;
                    OnPropertyChanged();
                    EnableRequestButton();
                }
            }
        }


        ApeEtoDialogLabel labelSubHeader { get; set; } = new ApeEtoDialogLabel("Request Trial License", bold: true, textAlignment: TextAlignment.Center);
        ApeEtoDialogLabel labelFirstName { get; set; } = new ApeEtoDialogLabel(PromptMessages.etoLicensing_EvaluationLabelFirst, bold: false, textAlignment: TextAlignment.Left);
        ApeEtoDialogLabel LabelLastName { get; set; } = new ApeEtoDialogLabel(PromptMessages.etoLicensing_EvaluationLabelLast, bold: false, textAlignment: TextAlignment.Left);
        ApeEtoDialogLabel labelEmail { get; set; } = new ApeEtoDialogLabel(PromptMessages.etoLicensing_EvaluationLabelEmail, bold: false, textAlignment: TextAlignment.Left);
        ApeEtoDialogButton buttonRequest { get; set; } = new ApeEtoDialogButton("Request Trial License");
        ApeEtoDialogButton buttonBack { get; set; } = new ApeEtoDialogButton("Go Back");
        ApeEtoDialogTextBox textboxFirstName { get; set; } = new ApeEtoDialogTextBox("John");
        ApeEtoDialogTextBox textboxLastName { get; set; } = new ApeEtoDialogTextBox("Bonobo");
        ApeEtoDialogTextBox textboxEmail { get; set; } = new ApeEtoDialogTextBox(RegexEmail, "john@bonobo.com");

        public ApeRequestTrial()
        {
            // The first child of each wrapper is taken as the TextBox to bind; the property names
            // passed to Bind below must match the property names exactly.
            TextBox textApeRequest_FirstName = textboxFirstName.Children.ToList()[0] as TextBox;
            TextBox textApeRequest_LastName = textboxLastName.Children.ToList()[0] as TextBox;
            TextBox textApeRequest_email = textboxEmail.Children.ToList()[0] as TextBox;

            textApeRequest_FirstName.Bind<string>("Text", this, "FirstName", DualBindingMode.TwoWay);
            textApeRequest_LastName.Bind<string>("Text", this, "LastName", DualBindingMode.TwoWay);
            textApeRequest_email.Bind<string>("Text", this, "Email", DualBindingMode.TwoWay);

            //Buttons
            buttonRequest.Children.ToList()[0].Enabled = false;

            // Both handlers run on MouseDown of the inner control rather than on a click event.
            buttonRequest.Children.ToList()[0].MouseDown += RegisterTrial;
            buttonBack.Children.ToList()[0].MouseDown += GoBack;

            //First/ Last nname row
            var tableLayoutNameHeader = new TableLayout(2, 1);
            tableLayoutNameHeader.Add(labelFirstName, 0, 0);
            tableLayoutNameHeader.Add(LabelLastName, 1, 0);
            tableLayoutNameHeader.SetColumnScale(0, true);
            tableLayoutNameHeader.SetColumnScale(1, true);
            tableLayoutNameHeader.SetRowScale(0);

            var tableLayoutNameRow = new TableLayout(2, 1);
            tableLayoutNameRow.Add(textboxFirstName, 0, 0);
            tableLayoutNameRow.Add(textboxLastName, 1, 0);
            tableLayoutNameRow.SetColumnScale(0, true);
            tableLayoutNameRow.SetColumnScale(1, true);
            tableLayoutNameRow.SetRowScale(0);

            var tableLayoutButtonRow = new TableLayout(2, 1);
            tableLayoutButtonRow.Add(buttonBack, 0, 0);
            tableLayoutButtonRow.Add(buttonRequest, 1, 0);
            tableLayoutButtonRow.SetColumnScale(0, true);
            tableLayoutButtonRow.SetColumnScale(1, true);
            tableLayoutButtonRow.SetRowScale(0);

            var tableLayout = new TableLayout();
            tableLayout.Rows.Add(CommonComponents.apeLogoModals);
            tableLayout.Rows.Add(null);
            tableLayout.Rows.Add(labelSubHeader);
            tableLayout.Rows.Add(null);
            tableLayout.Rows.Add(tableLayoutNameHeader);
            tableLayout.Rows.Add(tableLayoutNameRow);
            tableLayout.Rows.Add(labelEmail);
            tableLayout.Rows.Add(textboxEmail);
            tableLayout.Rows.Add(null);
            tableLayout.Rows.Add(tableLayoutButtonRow);

            Content = tableLayout;
        }

        /// <summary>
        /// Only the email is checked here. A null or non-matching email writes a hint to the
        /// command line and keeps the dialog open; the names are passed on as they are.
        /// </summary>
        void RegisterTrial(object sender, MouseEventArgs e)
        {
            if (Email == null) { Rhino.RhinoApp.WriteLine("Please enter valid email address."); }
            else if (Regex.IsMatch(Email, RegexEmail))
            {
                // The request carries the names, the email, the plug-in's Id and the user ID as a
                // string.
                SoltavexServer.RequestTrialLicense(FirstName, LastName, Email, SoltavexApePlugIn.Instance.Id, userInfo.ID.ToString());
                // The mode is set to Trial as soon as the request is sent, before any key has been
                // entered.
                SoltavexApePlugIn.SetLicenseMode(LicenseMode.Trial, true);
                Close();
                // The email is built into the message, so the next dialog shows where the key was
                // sent.
                ApeEnterLicenseKey ApeEnterLicenseKey = new ApeEnterLicenseKey("A license was sent to: " + Email);
                ApeEnterLicenseKey.ShowModal(RhinoEtoApp.MainWindow);
            }
            else { Rhino.RhinoApp.WriteLine("Please enter valid email address."); }
        }

        /// <summary>
        /// While Email is null the method returns without touching the button, so it keeps the
        /// disabled state set in the constructor. Names are only checked for null, so an empty
        /// first name with a valid email and a last name still enables the button.
        /// </summary>
        void EnableRequestButton()
        {
            if (Email == null) return;
            else if (Regex.IsMatch(Email, RegexEmail) && FirstName != null && LastName != null) buttonRequest.Children.ToList()[0].Enabled = true;
            else buttonRequest.Children.ToList()[0].Enabled = false;
        }

        /// <summary>
        /// Closes and reopens the license mode choice as a new instance.
        /// </summary>
        void GoBack(object sender, MouseEventArgs e)
        {
            Close();
            ApeLicenseMode apeLicenseMode = new ApeLicenseMode();
            apeLicenseMode.ShowModal(RhinoEtoApp.MainWindow);
        }
    }
}
