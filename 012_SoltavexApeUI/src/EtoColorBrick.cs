/*
 * Edits one System.Drawing colour through a picker, red, green and blue boxes, and a hex box. The
 * colour starts from a ColorPickerBinder on the adapter. Each Value change is written back to that
 * binder, re-derives the other fields, is passed to ApeDefinitionTable.Modify and redraws the
 * active Rhino document. The channel and hex setters build a new Value unless SuspendUpdate is
 * set, which is how the refresh avoids feeding back into Value. The expander's Value drives
 * ExpandCollapseLayout over the label and input rows.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using ApeCommon.Adapters;
using ApeCommon.Data.Tables;
using Eto.Drawing;
using Eto.Forms;
using Soltavex.Ape.Core.Elements.UIAdapters;
using Rhino;
using Serilog;
using ColorConversions = Soltavex.Ape.UI.ColorConversions;

#endregion

namespace Soltavex.Ape.UI;

public class EtoColorBrick : EtoBrickBase<System.Drawing.Color>
{
    /// <summary>
    /// This is the colour stored in the binder; the channel, hex and EtoColor fields are views of
    /// it, kept in sync by RefreshProperties.
    /// </summary>
    private System.Drawing.Color _value;
    private int   _red;
    private int   _green;
    private int   _blue;
    private Color _etoColor;
    private string _hex;
    public EtoColorPickerButton Picker { get; set; } = new EtoColorPickerButton(System.Drawing.Color.White);

    public System.Drawing.Color Value
    {
        get => _value;
        set
        {
            if (value == _value)
                return;

            // Sets control values
            Picker.SuspendUpdate = true;

            // Sets main value
            _value = value;

            // Sends property changed notifications
            OnPropertyChanged();

            // Resolves UI
            Picker.SuspendUpdate= false;
        }
    }

    public int Red
    {
        get => _red;
        // EtoColor updates for the preview, but Value is rebuilt only when not suspended. For
        // example, setting Red to 200 while Value is (10, 20, 30) gives Value (200, 20, 30) with
        // alpha 255, which fires the Value handler.
        set
        {
            if (value == _red)
                return;

            //Sets control values
            _red = value;
            EtoColor = Color.FromArgb(value, Green, Blue, 255);

            // Sends property changed notifications
            OnPropertyChanged();
            if (SuspendUpdate)
                return;

            // Sets converted values
            Value = System.Drawing.Color.FromArgb(value, Value.G, Value.B);
        }
    }

    public int Green
    {
        get => _green;
        set
        {
            if (value == _green)
                return;

            //Sets control values
            _green = value;
            EtoColor = Color.FromArgb(Red, value, Blue, 255);

            // Sends property changed notifications
            OnPropertyChanged();
            if (SuspendUpdate)
                return;

            // Sets converted values
            Value = System.Drawing.Color.FromArgb(Value.R, value, Value.B);
        }
    }

    public int Blue
    {
        get => _blue;
        set
        {
            if (value == _blue)
                return;

            //Sets control values
            _blue = value;
            EtoColor = Color.FromArgb(Red, Green, value, 255);

            // Sends property changed notifications
            OnPropertyChanged();
            if (SuspendUpdate)
                return;

            // Sets converted values
            Value = System.Drawing.Color.FromArgb(Value.R, Value.G, value);
        }
    }

    public Color EtoColor
    {
        get => _etoColor;
        set
        {
            if (value == _etoColor)
                return;

            _etoColor = value;
            OnPropertyChanged();
        }
    }

    public string Hex
    {
        get => _hex;
        set
        {
            if (value == _hex)
                return;
            // Text that FromHtml cannot parse throws and is swallowed, and text that yields
            // Color.Empty returns early. Either way _hex, EtoColor and Value keep their old
            // values, so partial typing is ignored.
            try
            {
                var tempColor = System.Drawing.ColorTranslator.FromHtml(value);
                if (tempColor == System.Drawing.Color.Empty)
                    return;

                _hex     = value;
                EtoColor = ColorConversions.ConvertToEto(tempColor);
                OnPropertyChanged();

                if (SuspendUpdate)
                {
                    return;
                }
                Value = tempColor;
            }
            catch (Exception)
            {
                // ignored
            }
        }
    }

    /// <summary>
    /// Looks up this brick's binder by index. It gives null when the index is past the end of the
    /// adapter's list or when the entry is not a ColorPickerBinder.
    /// </summary>
    private ColorPickerBinder Binder
    {
        get
        {
            if (BinderIndex >= Adapter.ControlBinders.Count)
                return null;

            return Adapter.ControlBinders[BinderIndex] as ColorPickerBinder;
        }
    }

    /// <summary>
    /// Expects binderIndex to name a ColorPickerBinder whose Value list holds at least one colour;
    /// the first entry becomes the brick's colour.
    /// </summary>
    public EtoColorBrick(IUIAdapter adapter, int binderIndex)
    {
        Adapter     = adapter;
        BinderIndex = binderIndex;
        Value       = Binder.Value[0];

        Picker.Value = Value;

        // Seeds the channel and hex fields from the starting colour before the bindings are made,
        // so the controls open with matching values.
        Red   = Value.R;
        Green = Value.G;
        Blue  = Value.B;
        Hex   = ColorConversions.ConvertToHex(Value);

        // Control bindings
        Picker.Bind(c => c.Value, this, c => c.Value);
        Picker.Bind(c => c.EtoColor, this, c => c.EtoColor, DualBindingMode.OneWay);

        SetHeader(this, Binder);
        Content = GetBrickBorderLayout(GetLayout(this));

        // Subscribed last, so the initial assignments above do not write to the binder, modify the
        // table or redraw.
        PropertyChanged += delegate ( object o, PropertyChangedEventArgs e ) {
            if ( e.PropertyName != "Value" )
                return;

            // Order matters here. The binder gets the new colour and expander state first, then
            // the other fields are refreshed under suspension, then the table is modified and the
            // view redrawn.
            Binder.Value = new List<System.Drawing.Color> { Value };
            Binder.Expanded = IsBrickExpanded;
            RefreshProperties();
            // The adapter must also implement IRhinoUIAdapter; otherwise this cast throws.
            var rhinoUIAdapter = ( IRhinoUIAdapter ) Adapter;
            ApeDefinitionTable.Modify(Adapter, rhinoUIAdapter.UpdateAllInstances, true);
            RhinoDoc.ActiveDoc.Views.Redraw();
        };
    }

    private Control GetLayout(EtoColorBrick brick)
    {
        var brickLayout = new TableLayout(2, 7);
        InitializeBrickLayout(brickLayout, Expander, Picker);

        // Properties are looked up by name, so renaming Red, Green, Blue or Hex leaves a null
        // PropertyInfo here.
        var propertyList = new List<PropertyInfo> {
            brick.GetType().GetProperty("Red"),
            brick.GetType().GetProperty("Green"),
            brick.GetType().GetProperty("Blue"),
        };

        var labels = new List<Control>();
        var inputs = new List<Control>();
        AddRGBBoxes(labels, inputs, brick, new List<string> {
            PromptMessages.etoColorRed, PromptMessages.etoColorGreen, PromptMessages.etoColorBlue,
        }, propertyList, false);

        var labelHexMsg = new ApeEtoCustomLabelExpanded(PromptMessages.etoColorHex);
        var hexInput = new EtoHEXTextbox(brick, brick.GetType().GetProperty("Hex"));

        labels.Add(labelHexMsg);
        inputs.Add(hexInput);

        ExpandCollapseLayout(brick.IsBrickExpanded, brickLayout, labels, inputs);

        brick.Expander.PropertyChanged += delegate ( object o, PropertyChangedEventArgs e ) {
            if ( e.PropertyName == "Value" )
                ExpandCollapseLayout(brick.Expander.Value, brickLayout, labels, inputs);
        };

        return brickLayout;
    }

    public static Color Convert(System.Drawing.Color color)
    {
        return Color.FromArgb(color.ToArgb());
    }

    private void SetHeader(IEtoApeBrick brick, IControlBinder binder)
    {
        // The expander starts from the binder's stored state and is bound two-way to
        // IsBrickExpanded, which the Value handler saves back to the binder.
        brick.Expander = new ApeEtoCustomExpander(binder.Name.GetLabelHeader(), binder.Expanded);
        brick.Expander.Bind(c => c.Value, brick, c=> c.IsBrickExpanded, DualBindingMode.TwoWay);
    }


    public void AddRGBBoxes(List<Control> labels, List<Control> inputs, IEtoApeBrick   brick, List<string> inputLabelStrings,
                            List<PropertyInfo> targetProperties, bool readOnly)
    {
        // Proceeds when the label strings and properties match in count, or when both output lists
        // are still empty; otherwise it logs a warning and adds nothing. Each label string is
        // paired with the property at the same index.
        if ( inputLabelStrings.Count == targetProperties.Count || (!labels.Any() && !inputs.Any()) )
        {
            for ( var n = 0; n < inputLabelStrings.Count ; n++ )
            {
                labels.Add(new ApeEtoCustomLabelExpanded(inputLabelStrings[n]));
                var targetProp = targetProperties[n];
                var rgbatb = new ApeEtoRGBTextbox(brick, targetProp);
                if ( readOnly )
                    rgbatb.Enabled = false;

                inputs.Add(rgbatb);
            }
        }
        else
            Log.Warning("Brick expanded layout creation error - input lists item counts don't match");
    }


    /// <summary>
    /// Re-derives the channels and hex from Value with SuspendUpdate set, so those setters update
    /// only their own fields and do not re-enter Value. For example, (255, 128, 0) gives Red 255,
    /// Green 128, Blue 0 and Hex "#FF8000".
    /// </summary>
    private void RefreshProperties()
    {
        SuspendUpdate = true;

        Red   = Value.R;
        Green = Value.G;
        Blue  = Value.B;
        Hex   = ColorConversions.ConvertToHex(Value);

        SuspendUpdate = false;
    }
}
