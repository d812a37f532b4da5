/*
 * Shows a notice that a newer plug-in version exists, with the plug-in logo and a message
 * formatted from the plug-in name and version. The constructor that takes a URL is informational:
 * its OK and Cancel buttons close with false, while its Download link opens the URL in a browser
 * and closes with true. The constructor without a URL asks a question instead, closing with true
 * for Yes and false for No. Both variants restore the window's saved position on load and save it
 * again when the dialog closes.
 */
using System;
using Eto.Drawing;
using Eto.Forms;
using Rhino.Commands;
using Rhino.UI;
using Serilog;
using Bitmap = Eto.Drawing.Bitmap;
using Button = Eto.Forms.Button;
using Font = Eto.Drawing.Font;
using Label = Eto.Forms.Label;
using TextAlignment = Eto.Forms.TextAlignment;

namespace Soltavex.Acapulco.EtoForms
{
    public class UpdateDialog : Dialog<bool>
    {
        private LinkButton UpdateLinkButton;
        /// <summary>
        /// Download address used by HyperlinkButton_Click; only the first constructor sets it, so
        /// it stays null in the Yes/No variant, which has no link.
        /// </summary>
        private string url;
        private Font fontBold;

        public UpdateDialog(string pluginName, string version, string url)
        {
            fontBold = new Font(SystemFont.Bold);
            Size = new Size(420, 300);
            Title = pluginName + " Update available";
            Resizable = false;
            WindowStyle = WindowStyle.Utility;
            this.url = url;
            DefaultButton = new Button { Text = "OK" };
            // OK and Cancel both return false, so a true result from this variant means only that
            // the download link was followed.
            DefaultButton.Click += (sender, e) => Close(false);
            AbortButton = new Button { Text = "Cancel" };
            AbortButton.Click += (sender, e) => Close(false);

            UpdateLinkButton = new LinkButton { Text = "Download" };
            UpdateLinkButton.Click += this.HyperlinkButton_Click;

            var imageView = new ImageView
            {
                Size = new Size(100, 100),
            };
            var bmp = Bitmap.FromResource("Soltavex.Acapulco.Resources.Acapulco_Logo_240x53_transparent.png");
            // Passed to string.Format as its argument array, so pluginName fills placeholder {0}
            // and version fills {1} in the message template.
            var args = new[] { pluginName, version };
            imageView.Image = bmp;

            Content = new TableLayout
            {
                Padding = new Padding(5),
                Spacing = new Size(5, 5),

                Rows =
                {
                    new TableRow(new TableLayout{
                                     Padding = new Padding(5, 10, 5, 5),
                                     Spacing = new Size(5, 5),
                                     Rows =
                                     {
                                         new TableRow( new TableCell(imageView))
                                     }
                                     }),
                    new TableRow(new TableLayout{
                                     Padding = new Padding(10, 10, 10, 5),
                                     Spacing = new Size(5, 5),
                                     Rows =
                                     {
                                         new TableRow
                                         {
                                             // The text is centred but not wrapped here, unlike
                                             // the Yes/No variant, which sets word wrap.
                                             Cells = {

                                                 new TableCell(new Label {Text = string.Format(PromptMessages.NewerVersionFood4Rhino, args), TextAlignment = TextAlignment.Center })
                                             }
                                         }
                                     }
                                     }),
                    new TableRow(new TableLayout{
                                     Padding = new Padding(5, 10, 5, 5),
                                     Spacing = new Size(5, 5),
                                     Rows =
                                     {
                                         new TableRow(null, new TableCell(UpdateLinkButton), null)
                                     }
                                     }),
                    null,
                    new TableRow ( new TableLayout{
                                             Padding = new Padding(5, 10, 5, 5),
                                             Spacing = new Size(5, 5),
                                             Rows =
                                             {
                                                 new TableRow(null, new TableCell(DefaultButton), null)
                                             } })
                },
            };
        }

        /// <summary>
        /// Yes/No variant: Yes closes with true, and No or Escape closes with false; no URL is
        /// stored.
        /// </summary>
        public UpdateDialog(string pluginName, string version)
        {
            fontBold = new Font(SystemFont.Bold);
            Size = new Size(420, 300);
            Title = pluginName + " Update available";
            Resizable = false;
            WindowStyle = WindowStyle.Utility;
            DefaultButton = new Button { Text = "Yes" };
            DefaultButton.Click += (sender, e) => Close(true);
            AbortButton = new Button { Text = "No" };
            AbortButton.Click += (sender, e) => Close(false);

            var imageView = new ImageView
            {
                Size = new Size(100, 100),
            };
            var bmp = Bitmap.FromResource("Soltavex.Acapulco.Resources.Acapulco_Logo_240x53_transparent.png");
            imageView.Image = bmp;
            var args = new[] { pluginName, version };

            Content = new TableLayout
            {
                Padding = new Padding(5),
                Spacing = new Size(5, 5),
                Rows =
                {
                    new TableRow(new TableLayout{
                                     Padding = new Padding(5, 10, 5, 5),
                                     Spacing = new Size(5, 5),
                                     Rows =
                                     {
                                         new TableRow( new TableCell(imageView))
                                     }
                                     }),
                    new TableRow(new TableLayout{
                                     Padding = new Padding(10, 10, 10, 5),
                                     Spacing = new Size(5, 5),
                                     Rows =
                                     {
                                         new TableRow
                                         {
                                             // Word wrap keeps a long message within the fixed
                                             // 420-pixel width.
                                             Cells = {
                                                 new TableCell(new Label {Text = string.Format(PromptMessages.NewerVersionPackageManager, args), TextAlignment = TextAlignment.Center, Wrap = WrapMode.Word}), }
                                         }
                                     }
                                     }),
                    null,
                    new TableRow(new TableLayout{
                                     Padding = new Padding(5, 10, 5, 5),
                                     Spacing = new Size(5, 5),
                                     Rows =
                                     {
                                         new TableRow(null, new TableCell(DefaultButton), new TableCell(AbortButton), null)
                                     }
                                     })
                },

            };
        }
        /// <summary>
        /// Process.Start with a bare URL opens the default browser where shell execution is the
        /// default and throws where it is not, so the catch falls back to the platform's own
        /// opener. On an unrecognised platform the original exception is rethrown and Close is
        /// never reached.
        /// </summary>
        private void HyperlinkButton_Click(object sender, EventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(url);
            }
            catch (Exception)
            {
                if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Windows))
                {
                    // Escapes the characters cmd treats as operators, caret first so the added
                    // carets are not doubled again. For example ?a=1&b=2 becomes ?a=1^&b=2, so
                    // start receives the whole URL instead of cmd splitting it at the ampersand.
                    url = url.Replace("^", "^^").Replace("&", "^&").Replace("|", "^|").Replace("<", "^<").Replace(">", "^>");
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("cmd", $"/c start {url}") { CreateNoWindow = true });
                }
                else if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Linux))
                {
                    System.Diagnostics.Process.Start("xdg-open", url);
                }
                else if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.OSX))
                {
                    System.Diagnostics.Process.Start("open", url);
                }
                else
                {
                    throw;
                }
            }
            // Reached only after one of the launch attempts returned without throwing.
            Close(true);
        }
        protected override void OnLoadComplete(EventArgs e)
        {
            base.OnLoadComplete(e);
            // Pairs with SavePosition in OnClosing, so the dialog reopens where it was last
            // closed.
            this.RestorePosition();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Runs before the base closing logic, and also when a button handler calls Close, so
            // every way of closing stores the position.
            this.SavePosition();
            base.OnClosing(e);
        }
    }
}
