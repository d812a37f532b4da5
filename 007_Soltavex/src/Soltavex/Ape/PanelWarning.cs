using System;
using Eto.Drawing;
using Eto.Forms;
using Soltavex.Ape.UI;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Rhino;
using Rhino.UI;
using DialogResult = Eto.Forms.DialogResult;
using Label = Eto.Forms.Label;

namespace Soltavex.Ape
{
	[Guid("F79C1B98-4A8C-4F47-BCEE-C0E360D8CAD9")]
	public class PanelWarning : Dialog<DialogResult>
	{
		public PanelWarning(List<string> warnings)
		{
			Resizable = true;
			// Stays Cancel unless something sets it; CloseDiag never changes it, so closing with
			// the button still reports Cancel.
			Result = DialogResult.Cancel;
			Title = PromptMessages.panel_Warning_Permission_DialogTitle;
			Icon = Eto.Drawing.Icon.FromResource("Soltavex.Ape.Resources.220727_Ape_logo_notransparency-01.ico");
			WindowStyle = WindowStyle.Default;
			MinimumSize = new Size(520, 360);
			BackgroundColor = UIStyles.layout_Background;


			// Check if Rhino window exists, if so owner is set to Rhino window. If no Rhino window (Mac) then sets topmost is true.
			bool check = SoltavexApePlugIn.Instance.PluginLoaded;
			if (check) { Owner = RhinoEtoApp.MainWindow; }
			else { Topmost = true; }

			bool useInterfaceColor = true;
			string subTitle = PromptMessages.panel_Warning_Permission_Title;

			//This is the main dialog page

			// Returns this as a layout of sorts
			TableLayout AssembleTheParts = new TableLayout();
			Label dialogDesc = UIGeneralAssemblyMethods.GetLabel(PromptMessages.panel_Warning_Permission_DialogDescription, useInterfaceColor);
			// Close button
			Button CloseButton = UIGeneralAssemblyMethods.GetButton(PromptMessages.panel_Warning_Permission_DialogClose, useInterfaceColor);
			CloseButton.Click += CloseDiag;

			//Adds apeLog to the top of MainPanel
			AssembleTheParts.Rows.Add(CommonComponents.apeLogoModals);
			// Null rows in a TableLayout act as spacers that take up extra height.
			AssembleTheParts.Rows.Add(null);


			AssembleTheParts.Rows.Add(dialogDesc);
			AssembleTheParts.Rows.Add(null);

			Label subLabel = UIGeneralAssemblyMethods.GetLabel(subTitle, useInterfaceColor);
			AssembleTheParts.Rows.Add(subLabel);

			// With an empty list only the subtitle shows, and the dialog can still be closed.
			if (warnings.Count > 0)
			{
				foreach (string warning in warnings)
				{
					Label warningLb = new Label { Text = warning, Style = UIStyles.layout_BrickGroupHeader, Font = UIStyles.contentFont };
					AssembleTheParts.Rows.Add(warningLb);
				}
			}


			AssembleTheParts.Rows.Add(null);
			AssembleTheParts.Rows.Add(CloseButton);
			AssembleTheParts.Rows.Add(null);

			// Spacing and positioning of each part
			AssembleTheParts.Padding = 30;
			AssembleTheParts.Spacing = UIStyles.layout_Spacing;

			Content = AssembleTheParts;
		}
		/// <summary>
		/// Closes without setting Result, so callers cannot tell the close button from the window's
		/// own close box.
		/// </summary>
		private void CloseDiag(object sender, EventArgs e)
		{
			Close();
		}
	}
}
