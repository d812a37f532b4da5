/*
 * Connects one colour-picker control binder of a UI adapter to an ApeColorBrick and keeps the
 * picker, the R, G and B number boxes and the hex box in step. The constructor builds the brick,
 * binds its expansion state both ways, and hooks the text boxes (on losing focus or on Enter) and
 * the picker. A text-box edit starts from the colour stored in the binder, updates colorValue
 * through the R, G, B or Hex property and pushes the result into the picker. A picker change
 * writes the binder, then either modifies the definition or, while a slider is dragged, only
 * refreshes the preview.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using Soltavex.Ape.Core.Elements.UIAdapters;
using ApeCommon.Adapters;
using ApeCommon.Data.Tables;
using Eto.Forms;
using Soltavex.Ape.UI;
using Color = System.Drawing.Color;

namespace Soltavex.Ape
{
    public class BridgeColor : IEtoBridge, INotifyPropertyChanged
    {
        #region Private members

        /// <summary>
        /// Backing colour for colorValue; the text-box handlers reload it from the binder before
        /// each edit.
        /// </summary>
        Color tempValue;
        bool tempExpanded;

        ApeColorPickerButtonNew picker;
        NumericMaskedTextBox<int> rBox;
        NumericMaskedTextBox<int> gBox;
        NumericMaskedTextBox<int> bBox;
        TextBox hexBox;

        #endregion

        #region Properties

        /// <summary>
        /// OnPropertyChanged
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raises PropertyChanged only when the new colour differs from the stored one.
        /// </summary>
        public Color colorValue
        {
            get { return tempValue; }
            set
            {
                if (tempValue != value)
                {
                    tempValue = value;
                    OnPropertyChanged();
                }
            }
        }

        public int R
        {
            get { return this.colorValue.R; }

            set
            {
                if (value == this.colorValue.R) return;
                // The three-argument Color.FromArgb makes an opaque colour, so editing one channel
                // sets alpha to 255. It throws for values outside 0-255, which NumberBox_Edited
                // prevents by clamping first.
                this.colorValue = Color.FromArgb(value, this.colorValue.G, this.colorValue.B);
            }
        }

        public int G
        {
            get { return this.colorValue.G; }
            set
            {
                if (value == this.colorValue.G) return;
                this.colorValue = Color.FromArgb(this.colorValue.R, value, this.colorValue.B);
            }
        }

        public int B
        {
            get { return this.colorValue.B; }
            set
            {
                if (value == this.colorValue.B) return;
                this.colorValue = Color.FromArgb(this.colorValue.R, this.colorValue.G, value);
            }
        }

        public string Hex
        {
            // Formats as #RRGGBB in uppercase hex without alpha, e.g. R=255, G=128, B=0 gives
            // #FF8000.
            get { return $"#{colorValue.R:X2}{colorValue.G:X2}{colorValue.B:X2}"; }
            set
            {
                try
                {
                    // ColorTranslator.FromHtml also accepts colour names and #RGB, so typing Red
                    // sets the colour and the getter then reads #FF0000. Text it cannot parse
                    // throws, and the exception is swallowed below, leaving colorValue unchanged.
                    var tryColor = System.Drawing.ColorTranslator.FromHtml(value);
                    if (tryColor == System.Drawing.Color.Empty) return;
                    this.colorValue = tryColor;
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Raises PropertyChanged on every assignment, even when the value is the same.
        /// </summary>
        public bool IsExpanded
        {
            get { return tempExpanded; }
            set
            {
                tempExpanded = value;
                OnPropertyChanged();
            }
        }

        public int BinderIndex { get; set; }
        /// <summary>
        /// Looked up on every access, so Adapter and BinderIndex must be set before anything reads
        /// it.
        /// </summary>
        public IControlBinder ControlBinder => Adapter.ControlBinders[BinderIndex];
        public string ControlGroup { get; set; }
        public string ControlName { get; set; }
        public Control EtoControl { get; set; }
        public IUIAdapter Adapter { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Expects the binder at binderIndex to be a ColorPickerBinder, because the brick is
        /// created only for that type and the cast below reads its controls.
        /// </summary>
        public BridgeColor(int binderIndex, IUIAdapter elemadapter)
        {
            Adapter = elemadapter;
            BinderIndex = binderIndex;
            ControlName = ControlBinder.Name;
            ControlGroup = ControlBinder.ControlGroup;
            IsExpanded = ControlBinder.Expanded;

            FillPackageEto(this);

            var brick = (ApeColorBrick)EtoControl;

            picker = brick.Picker;

            rBox = brick.Rbox;
            gBox = brick.Gbox;
            bBox = brick.Bbox;
            hexBox = brick.HexBox;

            // bindings
            brick.Bind<bool>("IsBrickExpanded", this, nameof(IsExpanded),
                DualBindingMode.TwoWay);
            // Edits are committed when a box loses focus or, through the KeyDown handlers below,
            // when Enter is pressed.
            rBox.LostFocus += NumberBox_Edited;
            gBox.LostFocus += NumberBox_Edited;
            bBox.LostFocus += NumberBox_Edited;
            hexBox.LostFocus += HexBox_Edited;

            rBox.KeyDown += (o, e) => { if (e.KeyData == Keys.Enter) { NumberBox_Edited(rBox, System.EventArgs.Empty); } };
            gBox.KeyDown += (o, e) => { if (e.KeyData == Keys.Enter) { NumberBox_Edited(gBox, System.EventArgs.Empty); } };
            bBox.KeyDown += (o, e) => { if (e.KeyData == Keys.Enter) { NumberBox_Edited(bBox, System.EventArgs.Empty); } };
            hexBox.KeyDown += (o, e) => { if (e.KeyData == Keys.Enter) { HexBox_Edited(hexBox, System.EventArgs.Empty); } };

            picker.ValueChanged += Picker_ValueChanged;
            // Any property change, colour changes included, copies the brick's expansion state
            // into the binder so it is kept. The handler is attached after IsExpanded was first
            // set, so construction itself writes nothing back.
            this.PropertyChanged += (o, e) =>
            {
                ControlBinder.Expanded = brick.IsBrickExpanded;
            };
        }

        #endregion

        #region Methods

        /// <summary>
        /// Builds the brick only when the binder is a ColorPickerBinder; for any other binder
        /// EtoControl stays unset.
        /// </summary>
        internal void FillPackageEto(IEtoBridge emptyPackage)
        {
            var binder = emptyPackage.Adapter.ControlBinders[BinderIndex];
            if (binder is ColorPickerBinder)
            {
                getColorContentEto(emptyPackage as BridgeColor);
            }

            return;
        }
        private void getColorContentEto(BridgeColor bridge)
        {
            var picker = new ApeColorBrick(Adapter, BinderIndex);
            bridge.EtoControl = picker;
        }

        /// <summary>
        /// Stores the picker colour in the binder as a one-element list. Outside a slider drag the
        /// whole definition is modified and the views redrawn. During a drag only the dynamic
        /// preview is shown, unless the adapter is paused; then PendingUpdate is set and the method
        /// returns before the text boxes are updated.
        /// </summary>
        private void Picker_ValueChanged(object sender, EventArgs e)
        {
            var ctrl = sender as ApeColorPickerButtonNew;
            if (ctrl == null) return;

            var picker = (ColorPickerBinder)ControlBinder;
            picker.Value = new List<Color> { Convert(ctrl.Value) };

            if (!ctrl.isSliderDragging)
            {
                ApeDefinitionTable.Modify(Adapter, false, true);
                SoltavexApePlugIn.Doc.Views.Redraw();
            }
            else
            {
                if (Adapter.PauseUpdate)
                {
                    Adapter.PendingUpdate = true;
                    return;
                }

                Data.DynamicConduitDisplayer.Display(Adapter);
                SoltavexApePlugIn.Doc.Views.Redraw();
            }

            // ToHex(false) leaves out alpha to match the hex box format; Rb, Gb and Bb are the
            // 0-255 channel values.
            hexBox.Text = ctrl.Value.ToHex(false);
            rBox.Value = ctrl.Value.Rb;
            gBox.Value = ctrl.Value.Gb;
            bBox.Value = ctrl.Value.Bb;
        }

        /// <summary>
        /// Both Convert overloads pass the packed ARGB integer, so alpha carries across between the
        /// Eto and System.Drawing colour types.
        /// </summary>
        private static Color Convert(Eto.Drawing.Color color)
        {
            return Color.FromArgb(color.ToArgb());
        }

        private void HexBox_Edited(object sender, EventArgs e)
        {
            var senderBox = sender as TextBox;
            if (senderBox == null) return;

            // Starts from the colour stored in the binder so rejected input falls back to the
            // committed value, not a stale local one.
            colorValue = ((ColorPickerBinder)ControlBinder).Value[0];

            this.Hex = senderBox.Text;

            // Rewrites the box in canonical form, e.g. #ff8000 becomes #FF8000. Rejected input is
            // replaced by the hex of the colour reloaded from the binder.
            if (this.Hex != senderBox.Text) senderBox.Text = this.Hex;

            this.picker.Value = Convert(this.colorValue);
        }

        /// <summary>
        /// Clamps the edited channel to 0-255 and writes the clamped value back into the box (300
        /// becomes 255, -5 becomes 0). It then applies the value to the channel named by the box's
        /// Tag; a box with any other Tag leaves the binder's colour as it is.
        /// </summary>
        private void NumberBox_Edited(object sender, EventArgs e)
        {
            var senderBox = sender as NumericMaskedTextBox<int>;
            if (senderBox == null) return;

            var binder = (ColorPickerBinder)ControlBinder;

            // Starts from the committed binder colour so the other two channels keep their stored
            // values.
            colorValue = binder.Value[0];

            if (senderBox.Value < 0) senderBox.Value = 0;
            if (senderBox.Value > 255) senderBox.Value = 255;

            switch (senderBox.Tag as string)
            {
                case "r":
                    this.R = senderBox.Value;
                    break;

                case "g":
                    this.G = senderBox.Value;
                    break;

                case "b":
                    this.B = senderBox.Value;
                    break;
            }
            this.picker.Value = Convert(this.colorValue);
        }

        private static Eto.Drawing.Color Convert(Color color)
        {
            return Eto.Drawing.Color.FromArgb(color.ToArgb());
        }
        #endregion
    }
}
