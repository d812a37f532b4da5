/*
 * Collects a license key, checks its format as the user types, and on OK sends the user to one of
 * three follow-up dialogs. The key textbox is two-way bound to LicenseKey. That property's setter
 * raises PropertyChanged and reruns PerformFormatCheck, so OK is enabled only while
 * LicenseManager.IsValidKeyFormat accepts the current text. PerformLicenseCheck fetches the key's
 * details from LicenseManager. It then shows an error message, opens the administration dialog for
 * a creator key, or initialises the license and reports success. Every exit path closes this
 * dialog before opening the next modal over the Rhino main window.
 */
using Eto.Forms;
using Soltavex.Ape.CommonUtils;
using Soltavex.Ape.UI;
using Rhino.UI;
using Rhino;
using System;
using System.ComponentModel;
using System.Linq;
using Eto.Drawing;
using System.Runtime.InteropServices;

namespace Soltavex.Ape
{
    [System.Runtime.InteropServices.Guid("6964A6BF-0FCF-4BB8-8B75-E44B7B684288")]
    public class ApeEnterLicenseKey : ApeLicensingDialogBase, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name, so the LicenseKey setter raises a
        /// change for "LicenseKey", which is the name the two-way binding in the constructor
        /// watches.
        /// </summary>
        public void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private string tempLicenseKey;

        public string LicenseKey
        {
            get { return tempLicenseKey; }
            set
            {
                // The equality guard ends the binding round trip: the textbox writes its text
                // here, the change notification pushes it back, and the repeated value is equal,
                // so nothing fires again.
                if (tempLicenseKey != value)
                {
                    tempLicenseKey = value;
                    OnPropertyChanged();
                    PerformFormatCheck();
                }
            }
        }

        ApeEtoDialogLabel labelSubHeader { get; set; } = new ApeEtoDialogLabel("Enter License Key", bold: true, textAlignment: TextAlignment.Center);
        ApeEtoDialogLabel labelMessage { get; set; } = new ApeEtoDialogLabel("", bold: false, textAlignment: TextAlignment.Center);
        ApeEtoDialogLabel labelNeedKey { get; set; } = new ApeEtoDialogLabel("Need a Key?", bold: false, textAlignment: TextAlignment.Left);
        ApeEtoDialogButton buttonOK { get; set; } = new ApeEtoDialogButton(PromptMessages.OK);
        ApeEtoDialogButton buttonBack { get; set; } = new ApeEtoDialogButton("Go Back");
        ApeEtoDialogTextBox textboxLicenseKey { get; set; } = new ApeEtoDialogTextBox("0000-0000-0000-0000-0000-0000");
        Eto.Forms.Control linkRequestForm { get; set; } = UIGeneralAssemblyMethods.GetLinkButton("Request Form", false, "https://shop.example/");
        Eto.Forms.Control linkShopLink { get; set; } = UIGeneralAssemblyMethods.GetLinkButton("Buy License", false, "https://shop.example/");

        /// <summary>
        /// When the message is omitted it arrives as null and the message label keeps its empty
        /// text; ApeRequestTrial passes "A license was sent to: " followed by the email.
        /// </summary>
        public ApeEnterLicenseKey([System.Runtime.InteropServices.Optional] string messageString)
        {
            //Buttons
            buttonOK.Children.ToList()[0].Enabled = false;

            // The Ape wrapper controls are reached through their first child, which the code
            // treats as the real Eto control for binding, enabling and event wiring.
            TextBox textApeEnterKey = textboxLicenseKey.Children.ToList()[0] as TextBox;
            textApeEnterKey.Bind<string>("Text", this, "LicenseKey", DualBindingMode.TwoWay);

            if (messageString != null) (labelMessage.Children.ToList()[0] as Label).Text = messageString;

            // Handlers are attached to MouseDown of the inner control, so they run on mouse press;
            // OK starts disabled and stays so until a typed key passes the format check.
            buttonOK.Children.ToList()[0].MouseDown += PerformLicenseCheck;
            buttonBack.Children.ToList()[0].MouseDown += GoBack;

            var tableLayoutRequestLink = new TableLayout();
            tableLayoutRequestLink.Rows.Add(linkRequestForm);
            tableLayoutRequestLink.Padding = new Padding(8, 2, 8, 2);

            var tableLayoutShopLink = new TableLayout();
            tableLayoutShopLink.Rows.Add(linkShopLink);
            tableLayoutShopLink.Padding = new Padding(8, 2, 8, 2);

            // Both columns are scaled, so the request and shop links split the row width equally.
            var tableLayoutLinkRow = new TableLayout(2, 1);

            tableLayoutLinkRow.Add(tableLayoutRequestLink, 0, 0);
            tableLayoutLinkRow.Add(tableLayoutShopLink, 1, 0);

            tableLayoutLinkRow.SetColumnScale(0, true);
            tableLayoutLinkRow.SetColumnScale(1, true);
            tableLayoutLinkRow.SetRowScale(0);

            //Button Row
            var tableLayoutButtonRow = new TableLayout(2, 1);
            tableLayoutButtonRow.Add(buttonBack, 0, 0);
            tableLayoutButtonRow.Add(buttonOK, 1, 0);
            tableLayoutButtonRow.SetColumnScale(0, true);
            tableLayoutButtonRow.SetColumnScale(1, true);
            tableLayoutButtonRow.SetRowScale(0);

            // The null rows are empty rows placed between the logo, the header and message, the
            // key box, the link block and the button row.
            var tableLayout = new TableLayout();
            tableLayout.Rows.Add(CommonComponents.apeLogoModals);
            tableLayout.Rows.Add(null);
            tableLayout.Rows.Add(labelSubHeader);
            tableLayout.Rows.Add(labelMessage);
            tableLayout.Rows.Add(null);
            tableLayout.Rows.Add(textboxLicenseKey);
            tableLayout.Rows.Add(null);
            tableLayout.Rows.Add(labelNeedKey);
            tableLayout.Rows.Add(tableLayoutLinkRow);
            tableLayout.Rows.Add(null);
            tableLayout.Rows.Add(tableLayoutButtonRow);

            Content = tableLayout;
        }

        /// <summary>
        /// Runs from the LicenseKey setter on every text change. A valid format enables OK and
        /// turns the text green; anything else disables OK and restores the default dialog text
        /// colour.
        /// </summary>
        void PerformFormatCheck()
        {
            if (LicenseManager.IsValidKeyFormat(LicenseKey))
            {
                buttonOK.Children.ToList()[0].Enabled = true;
                (textboxLicenseKey.Children.ToList()[0] as TextBox).TextColor = Colors.LawnGreen;
            }
            else if (!LicenseManager.IsValidKeyFormat(LicenseKey))
            {
                buttonOK.Children.ToList()[0].Enabled = false;
                (textboxLicenseKey.Children.ToList()[0] as TextBox).TextColor = EtoUIProperties.DialogTextBoxText;
            }
        }

        private void PerformLicenseCheck(object sender, MouseEventArgs e)
        {
            var licenseDetails = LicenseManager.GetLicenseDetails(LicenseKey);
            // Validity is checked against the product id returned for this key, not against the
            // key string itself.
            if (!LicenseManager.HasValidLicense(licenseDetails.ProductId))
            {
                string message = "An error occured when checking license.";
                // The server remark replaces the generic text only when it is non-null and not
                // "OK"; for example, a null remark leaves the generic error message.
                if (licenseDetails.Remark != null && licenseDetails.Remark != "OK") message = licenseDetails.Remark;
                // This dialog is closed first, so only the next dialog is on screen while it runs
                // modally.
                Close();
                ApeInfoDialog apeInfoDialog = new ApeInfoDialog(message);
                apeInfoDialog.ShowModal(RhinoEtoApp.MainWindow);
            }
            else if (LicenseManager.IsCreatorKey(LicenseKey))
            {
                Close();
                ApeLicenseAdministration apeLicenseAdministration = new ApeLicenseAdministration();
                apeLicenseAdministration.ShowModal(RhinoEtoApp.MainWindow);
            }
            else
            {
                // InitLicense runs only on this path: the product has a valid license and the key
                // is not a creator key.
                LicenseManager.InitLicense(LicenseKey);
                Close();
                ApeInfoDialog apeInfoDialog = new ApeInfoDialog("Your License has been added succesfully.");
                apeInfoDialog.ShowModal(RhinoEtoApp.MainWindow);
            }
        }

        /// <summary>
        /// Go Back returns to the license mode choice by opening a new ApeLicenseMode instance.
        /// </summary>
        void GoBack(object sender, MouseEventArgs e)
        {
            Close();
            ApeLicenseMode apeLicenseMode = new ApeLicenseMode();
            apeLicenseMode.ShowModal(RhinoEtoApp.MainWindow);
        }
    }
}
