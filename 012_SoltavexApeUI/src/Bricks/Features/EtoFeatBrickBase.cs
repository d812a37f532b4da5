/*
 * Base for feature bricks over doubles that hold four settings: through-all, depth, head extension
 * and diameter. Each setting raises PropertyChanged only when its stored value actually changes. A
 * numeric text box, pre-filled with 15, feeds Diameter when it loses focus or when Enter is
 * pressed, and only positive values are accepted.
 */
using System;
using System.Linq;

namespace Soltavex.Ape.UI.Bricks.Features
{
  public abstract class EtoFeatBrickBase : EtoBrickBase<double>
  {
    /// <summary>
    /// Static initializers run before instance ones, so defaultDiameter is already 15 when this box
    /// is created, even though it is declared below.
    /// </summary>
    internal ApeEtoCustomNumericTBDouble diameterTextBox { get; set; } = new ApeEtoCustomNumericTBDouble(defaultDiameter, false);
    private static double defaultDiameter = 15d;
    
    private bool tempThroughAll;

    public bool ThroughAll
    {
      get => tempThroughAll;
      set
      {
        // Assigning the value already held does nothing, so listeners see no notification.
        if (tempThroughAll != value)
        {
          tempThroughAll = value;
          this.OnPropertyChanged();
        }
      }
    }
    
    private double tempDepth;

    public double Depth
    {
      get => tempDepth;
      set
      {
        if (tempDepth != value)
        {
          tempDepth = value;
          this.OnPropertyChanged();
        }
      }
    }
    
    private double tempHeadExtension;

    public double HeadExtension
    {
      get => tempHeadExtension;
      set
      {
        if (tempHeadExtension != value)
        {
          tempHeadExtension = value;
          this.OnPropertyChanged();
        }
      }
    }
    
    /// <summary>
    /// Starts at the same 15 as the text box, so the box and the property agree before any edit.
    /// </summary>
    private double tempDiameter = defaultDiameter;

    public double Diameter
    {
      get => tempDiameter;
      set
      {
        if (tempDiameter != value)
        {
          tempDiameter = value;
          this.OnPropertyChanged();
        }
      }
    }

    public EtoFeatBrickBase()
    {
      diameterTextBox.ToolTip = PromptMessages.profileTool_General_DiameterToolTip;
      diameterTextBox.LostFocus += UpdateDiameter;
      diameterTextBox.KeyDown += UpdateDiameterEnter;
      var expanderChild = Expander.Children.ToList()[0];
    }

    /// <summary>
    /// Zero or negative entries are ignored and Diameter keeps its previous value. Nothing here
    /// resets the box to match.
    /// </summary>
    private void UpdateDiameter(object sender, EventArgs e)
    {
      if (diameterTextBox.Value > 0)
      {
        Diameter = diameterTextBox.Value;
      }
    }

    private void UpdateDiameterEnter(object sender, Eto.Forms.KeyEventArgs e)
    {
      // Applies the same positive-only rule as on focus loss when Enter is pressed, so a value can
      // be committed without leaving the field.
      if (e.Key == Eto.Forms.Keys.Enter && diameterTextBox.Value > 0) Diameter = diameterTextBox.Value;
    }
  }
}
