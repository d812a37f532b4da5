/*
 * Helpers that build the Eto controls, layouts and lookups the Ape UI panels share: embedded
 * resources, styled labels, buttons and text boxes, stacked dialog layouts, and four-cell rows
 * that re-flow when narrow. Every method is static and returns a new control or value, so callers
 * can compose them freely; the dialog and popup layouts both feed their control lists through
 * GetDynamicLayout. The responsive rows keep their cell references in size-changed handlers and
 * move the same controls between grid positions instead of recreating them.
 * GetDecimalNumberDocument reads the active Rhino document and falls back to three digits when
 * that read fails.
 */
#region
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Serilog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Color = System.Drawing.Color;
using Control = Eto.Forms.Control;
#endregion

namespace Soltavex.Ape.UI
{
  public static class UIGeneralAssemblyMethods
  {
    public static string GetEmbeddedResource(string Name)
    {
      Assembly resources = Assembly.GetExecutingAssembly();
      // Single matches by suffix, so it throws when no resource name ends with Name and also when
      // two or more do. The whole stream is then read as text.
      string manifestResourceName = resources.GetManifestResourceNames().Single(str => str.EndsWith(Name));
      return new StreamReader(resources.GetManifestResourceStream(manifestResourceName)).ReadToEnd();
    }
    public static Bitmap GetEmbeddedImageEto(string name)
    {
      Assembly resources = Assembly.GetExecutingAssembly();
      // As in GetEmbeddedResource, the suffix must match exactly one manifest resource name,
      // otherwise Single throws before the bitmap is loaded.
      string resourceName = resources.GetManifestResourceNames().Single(str => str.EndsWith(name));
      return Bitmap.FromResource(resourceName, resources);
    }

    public static Icon GetEmbeddedIconEto(string name)
    {
      Assembly resources = Assembly.GetExecutingAssembly();
      string resourceName = resources.GetManifestResourceNames().Single(str => str.EndsWith(name));
      return Icon.FromResource(resourceName, resources);
    }
    /// <summary>
    /// Returns one description per enum value, in the order Enum.GetValues yields them. Each value
    /// is cast to int, so the enum's values must convert to int, and every member needs a
    /// Description attribute because attr.Description is read without a check.
    /// </summary>
    public static List<String> GetEnumDescription(Enum targetenum)
    {
      List<string> answer = new List<string>();
      Type type = targetenum.GetType();
      foreach (int id in Enum.GetValues(type))
      {
        string name = type.GetEnumName(id);
        DescriptionAttribute attr = type.GetMember(name)[0].GetCustomAttributes(typeof(DescriptionAttribute), false).FirstOrDefault() as DescriptionAttribute;
        answer.Add(attr.Description);
      }
      return answer;
    }
    public static DropDown GetCountryListDropdown()
    {
      DropDown dropDown = new DropDown();
      List<string> countryList = new List<string>();
      // Several specific cultures share a region (for example several languages within one
      // country), so the English region name is added only the first time it appears.
      foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.SpecificCultures)) //loop through all country cultures
      {
        try
        {
          RegionInfo region = new RegionInfo(culture.Name);
          if (!countryList.Contains(region.EnglishName))
          {
            countryList.Add(region.EnglishName);
          }
        }
        catch (Exception e) //just in case anything goes wrong during the loop
        {
          // A culture whose name RegionInfo rejects is logged and skipped, so one bad culture does
          // not empty the list.
          Log.Error(e, "Invalid Culture Info"); //log the error
        }
      }
      // Sorting happens after de-duplication, so the dropdown shows each English country name
      // once, alphabetically.
      countryList.Sort();
      dropDown.DataStore = countryList;
      return dropDown;
    }
    public static GroupBox GetGroupBox(string title, Control content)
    {
      return new GroupBox
      {
        Text = title,
        Font = UIStyles.GroupBoxHeaderFont,
        Content = content
      };
    }
    public static Button GetButton(String text, [Optional] bool overrideStyle)
    {
      String style = "ApeButton";

      Button b = new Button
      {
        Style = style,
        Text = text
      };
      return b;
    }
    public static Control GetLinkButton(this string prompt, bool overrideStyle, string url)
    {
      String style = null;

      EtoLinkButton b = new EtoLinkButton(prompt, url)
      {
        Style = style
      };
      return b;
    }
    public static Label GetLabel(this String text, [Optional] bool overrideStyle, [Optional] bool hasTooltip, [Optional] string tooltip)
    {
      Label q = new Label();
      q.Text = text; // access to modify Label's text

      string style = "ApeLabel";
      q.Style = style;
      // The tooltip is set only when hasTooltip is true and a non-null tooltip is given; either
      // condition alone leaves the label without one.
      if (hasTooltip == true)
      {
        if (tooltip != null)
        {
          q.ToolTip = tooltip;
        }
      }

      return q;
    }
    public static Control GetLabelHeader(this String text)
    {
      Label label = new Label() { Text = text, Style = "ApeLabel" };

      // The label item expands to fill the row, and the right padding is twice the shared row cell
      // padding so the header text stops short of the edge.
      return new Eto.Forms.StackLayout(new Eto.Forms.StackLayoutItem(label) { Expand = true })
      {
        Orientation = Orientation.Horizontal,
        Padding = new Padding(0, 4, EtoUIProperties.RowCellHorizontalPadding * 2, 4)
      };
    }
    public static Control GetLabelExpanded(String text, [Optional] bool overrideStyle)
    {
      Label label = new Label() { Text = text, Style = "ApeLabel" };

      return new Eto.Forms.StackLayout(new Eto.Forms.StackLayoutItem(label) { Expand = true })
      {
        Orientation = Orientation.Horizontal,
        Padding = new Padding(2, 2, 0, 0)
      };
    }
    public static TextBox GetTextBox(String value, [Optional] bool overrideStyle)
    {
      String style = "ApeNumberBox";

      var tb = new TextBox
      {
        Text = value,
        Style = style
      };

      return tb;
    }
    public static TextArea GetTextBoxMultiline(String value, [Optional] bool overrideStyle)
    {
      String style = UIStyles.modals_Button;

      var tb = new TextArea
      {
        Text = value,
        Style = style,
        TextAlignment = TextAlignment.Left
      };

      return tb;
    }
    public static Label GetGroupLabel(String text, [Optional] bool overrideStyle)
    {
      String style = UIStyles.layout_BrickGroupHeader;

      Label b = new Label
      {
        Style = style,
        Text = text
      };
      return b;
    }

    public static StackLayout GetHorizontalStack(List<Control> controls, int spacing)
    {
      StackLayout hs = new StackLayout();
      hs.Orientation = Orientation.Horizontal;
      hs.HorizontalContentAlignment = HorizontalAlignment.Center;
      hs.Spacing = spacing;

      // Every control gets Expand, so the controls share the row width rather than sitting at
      // their natural size.
      foreach (Control c in controls)
      {
        StackLayoutItem si = new StackLayoutItem(c);
        si.Expand = true;
        hs.Items.Add(si);
      }

      return hs;
    }
    public static DynamicLayout GetDynamicLayout(List<Control> controls, Padding padding, Size spacing)
    {
      DynamicLayout vs = new DynamicLayout();
      vs.Padding = padding;
      vs.Spacing = spacing;

      // Each control gets its own row followed by a space that expands both ways, so leftover room
      // is spread between the rows.
      foreach (Control c in controls)
      {
        vs.AddRow(c);
        vs.AddSpace(true, true);
      }
      vs.AddRow(null);

      return vs;
    }
    public static DynamicLayout GetGenericDialogLayout(Control mainText, List<Control> ButtonList)
    {
      List<Control> controls = new List<Control>
            {
                CommonComponents.apeLogoModals,
                mainText
            };
      // The buttons follow the logo and main text, so they end up as the last rows; the 60 becomes
      // a uniform padding on all four sides.
      controls.AddRange(ButtonList);
      return GetDynamicLayout(controls, 60, UIStyles.layout_Spacing);
    }
    public static DynamicLayout GetGenericPopupLayout(Control mainText, Control button)
    {
      return GetDynamicLayout(new List<Control>
            {
                CommonComponents.apeLogoModals,
                mainText,
                button
            }, 60, UIStyles.layout_Spacing);
    }
    public static TableLayout GetResponsiveRow(Control cellOne, Control cellTwo, Control cellThree, Control cellFour)
    {

      if (cellOne != null)
        if (!(cellOne is Label))
        {
          cellOne.Height = 22;
        }
      if (cellTwo != null)
        if (!(cellOne is Label))
        {
          cellTwo.Height = 22;
        }
      if (cellThree != null)

        if (!(cellOne is Label))
        {
          cellThree.Height = 22;
        }
      if (cellFour != null)
        if (!(cellOne is Label))
        {
          cellFour.Height = 22;
        }

      // Two rows are made even though only the first is filled here; the second row stays unscaled
      // so it takes no space until the narrow layout moves cells into it.
      TableLayout tableLayout = new TableLayout(4, 2);
      tableLayout.Padding = UIStyles.layout_ExpandedPadding;
      tableLayout.Spacing = UIStyles.panel_ResponsiveRow_Spacing;
      tableLayout.Add(cellOne, new Point(0, 0));
      tableLayout.SetColumnScale(0, true);
      tableLayout.Add(cellTwo, new Point(1, 0));
      tableLayout.SetColumnScale(1, true);
      tableLayout.Add(cellThree, new Point(2, 0));
      tableLayout.SetColumnScale(2, true);
      tableLayout.Add(cellFour, new Point(3, 0));
      tableLayout.SetColumnScale(3, true);
      tableLayout.SetRowScale(0, true);
      tableLayout.SetRowScale(1, false);
      // Re-flows on every size change. Below 300 pixels of client width the four cells become a
      // 2x2 grid, with cellOne and cellTwo on top and cellThree and cellFour below; above 300 they
      // go back to one row. At exactly 300 neither branch runs, so the current arrangement stays.
      tableLayout.SizeChanged += (sender, e) =>
      {
        // Size events can fire before the control is shown; those are ignored so cells are not
        // moved while the layout is still being built.
        if (!tableLayout.Loaded)
        {
          return;
        }
        if (tableLayout.ClientSize.Width < 300)
        {
          Debug.Print(tableLayout.Width + @"<300");
          // Suspending layout lets all the cell moves and scale changes apply as one update
          // instead of re-measuring after each Add.
          tableLayout.SuspendLayout();
          tableLayout.Add(cellThree, 0, 1);
          tableLayout.Add(cellTwo, 1, 0);
          tableLayout.Add(cellFour, 1, 1);
          // Columns 2 and 3 are emptied and stop scaling, so columns 0 and 1 take the whole width
          // in the narrow form.
          tableLayout.Add(null, 2, 0);
          tableLayout.Add(null, 3, 0);
          tableLayout.SetColumnScale(2, false);
          tableLayout.SetColumnScale(3, false);
          tableLayout.ResumeLayout();
          tableLayout.FindParent<Splitter>();
        }
        else if (tableLayout.ClientSize.Width > 300)
        {
          Debug.Print(tableLayout.Width + @">300");
          tableLayout.SuspendLayout();
          tableLayout.Add(cellTwo,1,0);
          tableLayout.Add(cellThree, 2, 0);
          tableLayout.Add(cellFour, 3, 0);
          // Clearing the second row sends cellThree and cellFour back to columns 2 and 3 of the
          // first row, undoing the narrow arrangement.
          tableLayout.Add(null, 0, 1);
          tableLayout.Add(null, 1, 1);
          tableLayout.SetColumnScale(2, true);
          tableLayout.SetColumnScale(3, true);
          tableLayout.ResumeLayout();
          tableLayout.FindParent<Splitter>();
        }
      };
      return tableLayout;
    }
    public static TableLayout GetResponsiveRowMetaData(Control cellOne, Control cellTwo, Control cellThree, Control cellFour)
    {

      if (cellOne != null)
        if (!(cellOne is Label))
        {
          cellOne.Height = 22;
        }
      if (cellTwo != null)
        if (!(cellOne is Label))
        {
          cellTwo.Height = 22;
        }
      if (cellThree != null)

        if (!(cellOne is Label))
        {
          cellThree.Height = 22;
        }
      if (cellFour != null)
        if (!(cellOne is Label))
        {
          cellFour.Height = 22;
        }

      TableLayout tableLayout = new TableLayout(4, 2);
      tableLayout.Padding = UIStyles.layout_ExpandedPadding;
      tableLayout.Add(cellOne, new Point(0, 0));
      tableLayout.SetColumnScale(0, true);
      tableLayout.Add(cellTwo, new Point(1, 0));
      tableLayout.SetColumnScale(1, true);
      tableLayout.Add(cellThree, new Point(2, 0));
      tableLayout.SetColumnScale(2, true);
      tableLayout.Add(cellFour, new Point(3, 0));
      tableLayout.SetColumnScale(3, true);
      tableLayout.SetRowScale(0, true);
      tableLayout.SetRowScale(1, false);
      // Below 300 pixels of client width, cellFour is put into column 1 of the first row and
      // columns 2 and 3 are emptied and stop scaling, so the first row shows cellOne and cellFour;
      // above 300 all four cells return to columns 0 to 3 of the first row.
      tableLayout.SizeChanged += (sender, e) =>
      {
        if (!tableLayout.Loaded)
        {
          return;
        }
        if (tableLayout.ClientSize.Width < 300)
        {
          Debug.Print(tableLayout.Width + @"<300");
          tableLayout.SuspendLayout();
          tableLayout.Add(cellFour, 1, 0);
          tableLayout.Add(null, 2, 0);
          tableLayout.Add(null, 3, 0);
          tableLayout.SetRowScale(1, false);
          tableLayout.SetColumnScale(2, false);
          tableLayout.SetColumnScale(3, false);
          tableLayout.ResumeLayout();
          tableLayout.FindParent<Splitter>();
        }
        else if (tableLayout.ClientSize.Width > 300)
        {
          Debug.Print(tableLayout.Width + @">300");
          tableLayout.SuspendLayout();
          tableLayout.Add(cellTwo, 1, 0);
          tableLayout.Add(cellThree, 2, 0);
          tableLayout.Add(cellFour, 3, 0);
          tableLayout.Add(null, 0, 1);
          tableLayout.Add(null, 1, 1);
          tableLayout.SetColumnScale(2, true);
          tableLayout.SetColumnScale(3, true);
          tableLayout.ResumeLayout();
          tableLayout.FindParent<Splitter>();
        }
      };
      return tableLayout;
    }
    public static TableLayout GetResponsiveHeader(Control cellOne, Control cellFour)
    {

      if (cellOne != null)
        if (!(cellOne is Label))
        {
          cellOne.Height = 22;
        }
      if (cellFour != null)
      {
        cellFour.Height = 22;
      }


      // A single-row grid where columns 1 and 2 start empty as spacers; column 1 does not scale,
      // so the gap sits in column 2 between cellOne and cellFour.
      TableLayout tableLayout = new TableLayout(4, 1);
      tableLayout.Padding = UIStyles.layout_ExpandedPadding;
      tableLayout.Add(cellOne, new Point(0, 0));
      tableLayout.SetColumnScale(0, true);
      tableLayout.Add(null, new Point(1, 0));
      tableLayout.SetColumnScale(1, false);
      tableLayout.Add(null, new Point(2, 0));
      tableLayout.SetColumnScale(2, true);
      tableLayout.Add(cellFour, new Point(3, 0));
      tableLayout.SetColumnScale(3, true);
      tableLayout.SetRowScale(0, true);
      tableLayout.SizeChanged += (sender, e) =>
      {
        if (!tableLayout.Loaded)
        {
          return;
        }
        // When narrower than 300, cellFour moves next to cellOne in column 1, which now scales
        // while columns 2 and 3 do not, so the two cells split the width; when wider, cellFour
        // returns to column 3 and the spacer columns come back.
        if (tableLayout.ClientSize.Width < 300)
        {
          Debug.Print(tableLayout.Width + @"<300");
          tableLayout.SuspendLayout();
          tableLayout.Add(cellFour, 1, 0);
          tableLayout.Add(null, 2, 0);
          tableLayout.Add(null, 3, 0);
          tableLayout.SetColumnScale(1, true);
          tableLayout.SetColumnScale(2, false);
          tableLayout.SetColumnScale(3, false);
          tableLayout.ResumeLayout();
          tableLayout.FindParent<Splitter>();
        }
        else if (tableLayout.ClientSize.Width > 300)
        {
          Debug.Print(tableLayout.Width + @">300");
          tableLayout.SuspendLayout();
          tableLayout.Add(null, 1, 0);
          tableLayout.Add(null, 2, 0);
          tableLayout.Add(cellFour, 3, 0);
          tableLayout.SetColumnScale(1, false);
          tableLayout.SetColumnScale(2, true);
          tableLayout.SetColumnScale(3, true);
          tableLayout.ResumeLayout();
          tableLayout.FindParent<Splitter>();
        }
      };
      return tableLayout;
    }

    /// <summary>
    /// True only when the list is non-null and every box has non-empty text. A null list gives
    /// false, while an empty list gives true because a count of 0 equals its length of 0.
    /// </summary>
    public static bool TextBoxFilledCheck(List<TextBox> textboxes)
    {
      bool result = false;
      int counter = 0;

      if (textboxes != null)
      {
        foreach (TextBox t in textboxes)
        {
          if (t.Text != null && t.Text != "")
          {
            counter++;
          };
        };
      };

      if (textboxes != null && counter == textboxes.Count)
      {
        result = true;
      }

      return result;
    }
    public static int GetDecimalNumberDocument()
    {
      // Three digits is returned whenever the tolerance cannot be read or split, for example with
      // no active document.
      int answer = 3; //fallback response

      try
      {
        // The invariant culture guarantees a '.' separator, so the digit count is the length after
        // it: a tolerance of 0.001 gives "0.001", then "001", then 3. A whole-number tolerance
        // such as 1 has no second part, so indexing throws and the fallback of 3 is kept.
        answer = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance.ToString(CultureInfo.InvariantCulture)
          .Split('.')[1].Length;
      }
      catch
      {
      }

      return answer;
    }
  }
}
