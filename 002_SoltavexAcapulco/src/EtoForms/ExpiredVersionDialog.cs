/*
 * Shows a resizable modal dialog saying the given version is no longer supported, and reports
 * through its bool result whether an update seems to have happened. The constructor builds the
 * layout, which creates both buttons, and only then wires their click handlers. Not now closes
 * with false. The package-manager button runs a Rhino command, then closes with true only if the
 * running plug-in version no longer matches the version passed in.
 */
using Eto.Drawing;
using Eto.Forms;
using Serilog;
using System;

namespace Soltavex.Acapulco.EtoForms
{
  [System.Runtime.InteropServices.Guid("3330C608-CE21-42BD-BB7A-9B6B23860C16")]
  public class ExpiredVersionDialog : Dialog<bool>
  {
    private string versionTxt;
    private Button notNowButton, openPackageManagerButton;
    public ExpiredVersionDialog(string version)
    {
      // Must be set before CreateLayout runs, because the message label formats this string into
      // its {0} placeholder.
      this.versionTxt = version;
      Resizable = true;

      Title = PromptMessages.ExpiredVersionTitle;
      Size = new Size(500, 250);

      Content = CreateLayout();

      // Runs after CreateLayout, which assigns both button fields; attaching handlers any earlier
      // would hit null fields.
      InitializeComponents();
    }

    private TableLayout CreateLayout()
    {
      TableLayout buttonLayout = new TableLayout
      {
        Spacing = new Size(10, 2),
        Rows = {
          new TableRow(new TableCell[] {
          (notNowButton = new Button{Text = PromptMessages.NotNow,  Height = 30, Width = 180}),
          (openPackageManagerButton = new Button{Text = PromptMessages.OpenPackageManager, Height = 30, Width = 180})
            })
        }
      };

      TableLayout content = new TableLayout()
      {
        Padding = new Padding(10, 10, 10, 2),
        Spacing = new Size(5, 15),
        Rows = {
          new TableRow (
            null,
          // logo
          new ImageView
          {
            Size = new Size(50,50),
            Image = Bitmap.FromResource("Soltavex.Acapulco.Resources.Acapulco_Logo_240x53_transparent.png")
          },
          null
        ),
        new TableRow(
              null,
          new Label { Text = string.Format(PromptMessages.ExpiredVersion, versionTxt), TextAlignment=TextAlignment.Center, Wrap= WrapMode.Word},
          null
        ),
        new TableRow(
              null,
          buttonLayout,
          null
        ),
        new TableRow()
      }

      };

      // Result
      return content;
    }
    private void InitializeComponents()
    {
      // wire up events

      notNowButton.Click += (sender, e) => Close(false);
      openPackageManagerButton.Click += OpenPackageManagerButtonClick;

    }
    private void OpenPackageManagerButtonClick(object sender, EventArgs e)
    {
      // Major versions above 6 open _PackageManager, and 6 or lower use _TestPackageManager; the
      // trailing space ends the command the way Enter would.
      if (Rhino.RhinoApp.Version.Major > 6)
      {
        Rhino.RhinoApp.RunScript("_PackageManager ", true);
      }
      else
      {
        Rhino.RhinoApp.RunScript("_TestPackageManager ", true);
      }
      Log.Information("Starting the package manager to update...");
      if (AcapulcoPlugIn.Instance.Version == this.versionTxt)
      {
        Close(false);
        Log.Information("Update ignored");
      }
      else
      {
        Close(true);
        Log.Information("Version is updated");
      }
    }

  }
}
