/*
 * Shows an update notice for a plugin in one of three layouts and returns a bool when closed. The
 * constructor that takes a URL shows a download link and an OK button; in that layout only
 * following the link yields true. The two other constructors ask a Yes/No question instead, where
 * Yes yields true, and the one without a version fills the message with an empty version. For
 * every layout, the window position is restored once loading completes and saved when the dialog
 * closes.
 */
using System;
using Rhino.UI;
using Eto.Forms;
using Eto.Drawing;
using System.Runtime.InteropServices;
using Soltavex.Ape.UI;

namespace Soltavex.Ape
{
    public class UpdateVersionDialog : Dialog<bool>
    {
        Font fontBold;
        private LinkButton UpdateLinkButton;
        /// <summary>
        /// Only the constructor that takes a URL sets this, and only that layout wires up the link
        /// that reads it.
        /// </summary>
        string url;

        /// <summary>
        /// Dialog Asking the user if they want to download the new version.
        /// </summary>
        /// <param name="pluginName">Name of the plugin that an update is available for</param>
        /// <param name="version">Version that is being downloaded</param>
        /// <param name="url">Url</param>
        public UpdateVersionDialog(string pluginName, string version, string url)
        {
            fontBold = new Font(SystemFont.Bold, null);
            Size = new Size(420, 300);
            Title = pluginName + " - " + PromptMessages.UpdateAvailable;
            Resizable = false;
            WindowStyle = WindowStyle.Default;
            this.url = url;

            //DefaultButton button
            DefaultButton = new Button { Text = PromptMessages.OK };
            // OK and Cancel both close with false in this layout, so a true result means the
            // download link was clicked and launched without an exception.
            DefaultButton.Click += (sender, e) => Close(false);

            AbortButton = new Button { Text = PromptMessages.Cancel };
            AbortButton.Click += (sender, e) => Close(false);

            UpdateLinkButton = new LinkButton { Text = PromptMessages.Download };
            UpdateLinkButton.Click += HyperlinkButton_Click;


            ImageView iconImg = new ImageView { Size = new Size(100, 100) };
            // The string must match the embedded resource's manifest name exactly; the same name
            // is repeated in every constructor.
            Bitmap bitmap = Bitmap.FromResource("Soltavex.Ape.Resources.220727_Ape_logo_notransparency-01.ico");
            iconImg.Image = bitmap;

            // A string[] passes to string.Format as its object[] arguments, so pluginName fills
            // {0} and version fills {1}; for example "Ape" and "2.1" fill those two slots in
            // order.
            string[] strings = new string[] { pluginName, version };
            TableLayout downloadTable = new TableLayout
            {
                Padding = new Padding(10, 10, 10, 5),
                Spacing = new Size(5, 5),
                Rows = {
		                                new TableRow(new TableCell[]{
			                                new Label { Text = string.Format(PromptMessages.NewerVersionFood4Rhino, strings), TextAlignment = Eto.Forms.TextAlignment.Center}
			                             }),
		                            }
            };
            // The null cells on both sides take the spare width, which centres the link button.
            TableLayout urlLayout = new TableLayout
            {
                Padding = new Padding(5, 10, 5, 5),
                Spacing = new Size(5, 5),
                Rows = {
                new TableRow( null, UpdateLinkButton,null),
                }
            };
            // Only the OK button is placed in a row here; AbortButton is assigned above but not
            // added to any layout in this form.
            TableLayout buttonLayout = new TableLayout
            {
                Padding = new Padding(5, 10, 5, 5),
                Spacing = new Size(5, 5),
                Rows = {
                new TableRow( null, DefaultButton,null),
                }
            };

            TableLayout iconLayout = new TableLayout
            {
                Padding = new Padding(5, 10, 5, 5),
                Spacing = new Size(5, 5),
                Rows = {
                                        new TableRow(
                                            iconImg
                                            ),
                                    }
            };

            // The null row between the link and the buttons absorbs the extra height of the fixed
            // 420×300 window, pushing the button row to the bottom.
            TableLayout contentLayout = new TableLayout
            {
                Padding = new Padding(5),
                Spacing = new Size(5, 5),
                Rows = {
                                        new TableRow(iconLayout),
                                    new TableRow(downloadTable),
                                    new TableRow(urlLayout),
                                    null,
                                    new TableRow(buttonLayout)
                                    },
            };
            Content = contentLayout;
        }

        /// <summary>
        /// Update dialog for plugin that are updated and integrated using the package manager.
        /// </summary>
        /// <param name="pluginName">Name of the plugin that an update is available for</param>
        /// <param name="version">Version that is being downloaded</param>
        public UpdateVersionDialog(string pluginName, string version)
        {
            fontBold = new Font(SystemFont.Bold, null);
            Size = new Size(420, 300);
            Title = pluginName + " " + PromptMessages.UpdateAvailable;
            Resizable = false;
            WindowStyle = WindowStyle.Default;


            //DefaultButton button
            DefaultButton = new Button { Text = PromptMessages.Yes };
            // Here the result is a plain answer: Yes closes with true and No with false.
            DefaultButton.Click += (sender, e) => Close(true);

            //Abort Button
            AbortButton = new Button { Text = PromptMessages.No };
            AbortButton.Click += (sender, e) => Close(false);

            ImageView iconImg = new ImageView { Size = new Size(100, 100) };
            Bitmap bitmap = Bitmap.FromResource("Soltavex.Ape.Resources.220727_Ape_logo_notransparency-01.ico");
            iconImg.Image = bitmap;

            string[] strings = new string[] { pluginName, version };
            TableLayout downloadTable = new TableLayout
            {
                Padding = new Padding(10, 10, 10, 5),
                Spacing = new Size(5, 5),
                Rows = {
		                                new TableRow(new TableCell[]{
			                                new Label { Text = string.Format(PromptMessages.NewerVersionPackageManager, strings), TextAlignment = Eto.Forms.TextAlignment.Center, Wrap = WrapMode.Word}
			                             }),
		                            }
            };

            // Two buttons between null cells sit side by side in the centre.
            TableLayout buttonLayout = new TableLayout
            {
                Padding = new Padding(5, 10, 5, 5),
                Spacing = new Size(5, 5),
                Rows = {
                new TableRow( null,DefaultButton,AbortButton,null),
                }
            };

            TableLayout iconLayout = new TableLayout
            {
                Padding = new Padding(5, 10, 5, 5),
                Spacing = new Size(5, 5),
                Rows = {
                                        new TableRow(
                                            iconImg
                                            ),
                                    }
            };

            TableLayout contentLayout = new TableLayout
            {
                Padding = new Padding(5),
                Spacing = new Size(5, 5),
                Rows = {
                                        new TableRow(iconLayout),
                                    new TableRow(downloadTable),
                                                                    null,
                                    new TableRow(buttonLayout)
                                    },
            };

            Content = contentLayout;
        }

        /// <summary>
        /// This form has no version, so its message is formatted with the plugin name and an
        /// empty version.
        /// </summary>
        public UpdateVersionDialog(string pluginName)
        {
            fontBold = new Font(SystemFont.Bold, null);
            Size = new Size(420, 300);
            Title = pluginName + " " + PromptMessages.UpdateAvailable;
            Resizable = false;
            WindowStyle = WindowStyle.Default;


            //DefaultButton button
            DefaultButton = new Button { Text = PromptMessages.Yes };
            DefaultButton.Click += (sender, e) => Close(true);

            //Abort Button
            AbortButton = new Button { Text = PromptMessages.No };
            AbortButton.Click += (sender, e) => Close(false);

            ImageView iconImg = new ImageView { Size = new Size(100, 100) };
            Bitmap bitmap = Bitmap.FromResource("Soltavex.Ape.Resources.220727_Ape_logo_notransparency-01.ico");
            iconImg.Image = bitmap;

            // The version slot {1} is filled with string.Empty, so the same package-manager
            // message is reused without a version.
            TableLayout downloadTable = new TableLayout
            {
                Padding = new Padding(10, 10, 10, 5),
                Spacing = new Size(5, 5),
                Rows = {
		                                new TableRow(new TableCell[]{
			                                new Label
                                            { Text = string.Format(PromptMessages.NewerVersionPackageManager, pluginName, string.Empty), TextAlignment = Eto.Forms.TextAlignment.Center, Wrap = WrapMode.Word}
			                             }),
		                            }
            };

            TableLayout buttonLayout = new TableLayout
            {
                Padding = new Padding(5, 10, 5, 5),
                Spacing = new Size(5, 5),
                Rows = {
                new TableRow( null,DefaultButton,AbortButton,null),
                }
            };

            TableLayout iconLayout = new TableLayout
            {
                Padding = new Padding(5, 10, 5, 5),
                Spacing = new Size(5, 5),
                Rows = {
                                        new TableRow(
                                            iconImg
                                            ),
                                    }
            };

            TableLayout contentLayout = new TableLayout
            {
                Padding = new Padding(5),
                Spacing = new Size(5, 5),
                Rows = {
                                            new TableRow(iconLayout),
                                        new TableRow(downloadTable),
                                        null,
                                        new TableRow(buttonLayout)
                                    },
            };

            Content = contentLayout;
        }

        /// <summary>
        /// Event to go download url and close dialog returning true
        /// </summary>
        private void HyperlinkButton_Click(object sender, EventArgs e)
        {
            // A direct start is tried first; if the runtime refuses to open the URL that way and
            // throws, the catch picks a platform-specific launcher instead.
            try
            {
                System.Diagnostics.Process.Start(url);
            }
            catch (Exception)
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {

                    // Should escape address correctly. See http://stackoverflow.com/questions/4264104/open-website-from-c-sharp
                    url = url.Replace("^", "^^").Replace("&", "^&").Replace("|", "^|").Replace("<", "^<").Replace(">", "^>");
                    // "start" is a cmd built-in, so it runs through cmd with /c, and
                    // CreateNoWindow keeps a console window from flashing up.
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("cmd", "/c start " + url) { CreateNoWindow = true });
                }
                else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                {
                    System.Diagnostics.Process.Start("xdg-open", url);
                }
                else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                {
                    System.Diagnostics.Process.Start("open", url);
                }
                else
                {
                    // On any other platform the original exception is rethrown, Close(true) below
                    // is skipped, and the dialog stays open.
                    throw;
                }
            }
            // Reached only when a launch call returned without throwing, which is the only path to
            // a true result in this layout.
            Close(true);
        }

        protected override void OnLoadComplete(EventArgs e)
        {
            base.OnLoadComplete(e);
            // The position is keyed by the dialog's type, so all three layouts share one saved
            // position.
            this.RestorePosition(GetType());
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // The position is saved before the base closing logic runs, while the window still has
            // its final placement.
            this.SavePosition(GetType());
            base.OnClosing(e);
        }
    }
}
