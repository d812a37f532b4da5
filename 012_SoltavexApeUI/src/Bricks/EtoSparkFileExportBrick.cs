/*
 * Builds the UI block for a spark input whose component exports to a file. The block has a header
 * row with an expander and an export button, above a read-only log box shown only while the block
 * is expanded. The constructor resolves the component through GetSpark, labels the button from the
 * component's file path and then lays out the content. SetHeader must run before GetLayout because
 * the layout uses Expander. The expander's Value is bound two-way to IsBrickExpanded, which the
 * layout's handler reads to show or hide the log row.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ApeCommon;
using ApeCommon.Adapters;
using Eto.Drawing;
using Eto.Forms;
using Soltavex.Ape.UI;
using Soltavex.Ape.Core.Elements.Hopper.Inputs.Custom;
using System.IO;
using Soltavex.Ape.Core.Elements.Trigger;
using System;

namespace Soltavex.Ape.UI.Bricks
{
  public class EtoSparkFileExportBrick : EtoSparkBrick
  {
    private SaveFileDialog _fileDialog;

    /// <summary>
    /// Creates a save dialog with a single filter, selected by index 0. CheckFileExists is off, so
    /// a new file name can be chosen.
    /// </summary>
    private static SaveFileDialog CreateSaveFileDialog(string filter)
    {
      var dialog = new SaveFileDialog();
      dialog.Filters.Add(filter);
      dialog.CurrentFilterIndex = 0;
      dialog.Title = PromptMessages.etoSparkSaveDialog;
      dialog.CheckFileExists = false;
      return dialog;
    }

    /// <summary>
    /// Both steps are as-casts, so null comes back when the bound object is not a GHSparkInput or
    /// its component does not implement ISparkFileExportComponent.
    /// </summary>
    protected ISparkFileExportComponent GetSpark()
    {
      var apeInput = Binder.ConcerningObject as GHSparkInput;
      if (apeInput is null) return null;
      var val = apeInput.Component as ISparkFileExportComponent;
      return val;
    }

    public EtoSparkFileExportBrick(IUIAdapter uIAdapter, int binderIndex) : base(uIAdapter, binderIndex)
    {
      Adapter = uIAdapter;
      BinderIndex = binderIndex;
      LogBox = UIGeneralAssemblyMethods.GetTextBoxMultiline("", false);
      LogBox.ReadOnly = true;
      SetHeader();
      HeaderButton = new ApeEtoCustomButton(PromptMessages.etoSparkExportHeader);
      // The export button is the first child of the custom button control, and pressing the mouse
      // on it refreshes the log box.
      HeaderButton.Children.ToList()[0].MouseDown += UpdateLogBox;
      var button = HeaderButton.Children.ToList()[0] as Button;
      var spark = GetSpark();
      // Without a file-export component the constructor stops here, so Content is never set and
      // the block stays empty.
      if (spark is null)
      {
        return;
      }
      // Only an unnamed binder gets a generated label: a path ending in model.step gives the
      // extension .step, which is trimmed to step and upper-cased to give "Export to STEP".
      if (string.IsNullOrEmpty(Binder.Name))
      {
        button.Text = "Export to " + Path.GetExtension(spark.FilePath).TrimStart('.').ToUpper();
      }
      button.ToolTip = spark.FilePath;
      Content = GetBrickBorderLayout(GetLayout());
    }

    private Control GetLayout()
    {
      TableLayout thisLayout = new TableLayout(1, 2);

      TableLayout headline = new TableLayout(2, 1);
      headline.Add(Expander, new Point(0, 0));
      headline.Add(HeaderButton, new Point(1, 0));
      headline.SetColumnScale(0, true);
      headline.SetColumnScale(1, true);
      headline.SetRowScale(0, true);

      StackLayout tempContainer = new StackLayout();
      tempContainer.Orientation = Orientation.Vertical;
      tempContainer.HorizontalContentAlignment = HorizontalAlignment.Stretch;
      tempContainer.Items.Add(headline);

      StackLayout expandedContainer = new StackLayout();
      expandedContainer.Orientation = Orientation.Vertical;
      expandedContainer.HorizontalContentAlignment = HorizontalAlignment.Stretch;
      expandedContainer.Items.Add(LogBox);

      thisLayout.Add(tempContainer, new Point(0, 0));
      // Row 1 starts empty and non-scaling, so a collapsed block takes only the header's height.
      thisLayout.Add(null, new Point(0, 1));
      thisLayout.SetColumnScale(0, true);
      thisLayout.SetRowScale(0, true);
      thisLayout.SetRowScale(1, false);

      if (IsBrickExpanded)
      {
        thisLayout.Add(expandedContainer, 0, 1, true, false);
        thisLayout.SetRowScale(1, true);
      }

      Expander.PropertyChanged += (object o, PropertyChangedEventArgs e) =>
      {
        // Because of the two-way binding set in SetHeader, IsBrickExpanded already holds the new
        // expander value here. Placing null in the cell removes the log box.
        if (e.PropertyName == "Value")
        {
          if (IsBrickExpanded == true)
          {
            // Suspending layout batches the cell change and the row scale into one relayout.
            thisLayout.SuspendLayout();
            thisLayout.Add(expandedContainer, new Point(0, 1));
            thisLayout.SetRowScale(1, true);
            thisLayout.ResumeLayout();
          }

          if (IsBrickExpanded == false)
          {
            thisLayout.SuspendLayout();
            thisLayout.Add(null, new Point(0, 1));
            thisLayout.SetRowScale(1, false);
            thisLayout.ResumeLayout();
          }
        }
      };

      return thisLayout;
    }

    private void SetHeader()
    {
      // The expander starts open or closed according to Binder.Expanded and shows Binder.Name as
      // its header.
      Expander = new ApeEtoCustomExpander(UIGeneralAssemblyMethods.GetLabelHeader(Binder.Name), Binder.Expanded);
      Expander.Bind<bool>("Value", this, "IsBrickExpanded", DualBindingMode.TwoWay);
    }
  }
}
