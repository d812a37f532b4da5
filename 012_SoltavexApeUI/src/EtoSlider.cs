/*
 * Wraps a native Slider fixed to 0..100 and maps its position onto the caller's minValue..maxValue
 * range, shaping the result by SliderDataType. Value reads and writes through Remap, so no scaled
 * value is stored. Mouse handling tells clicks from drags. A click far enough from the thumb jumps
 * the slider there and raises ValueChanged once. Otherwise a drag starts, every inner change is
 * forwarded as ValueChanged until mouse up, and SliderDragStart and SliderDragEnd bracket the
 * drag.
 */
using System;
using Eto.Forms;
using Soltavex.Ape.Core.Elements.UIAdapters;

namespace Soltavex.Ape.UI
{
    public class EtoSlider : Panel
    {
        readonly SliderDataType type;
        double minValue;
        double maxValue;

        bool hovered; 
        bool dragging;

        public double Value
        {
            get
            {
                return GetSliderValue();
            }
            set
            {
                SetSliderValue(value);
            }
        }

        public event EventHandler SliderDragStart;
        public event EventHandler SliderDragEnd;
        public event EventHandler ValueChanged;

        /// <summary>
        /// This fixed 0..100 range is the inner scale that every Remap call converts from or to.
        /// Its integer steps mean each step is one hundredth of maxValue minus minValue.
        /// </summary>
        Slider innerSlider = new Slider()
        {
            MinValue = 0,
            MaxValue = 100,
        };

        public EtoSlider(double minValue, double maxValue, double initialValue, SliderDataType type)
        {
            this.minValue = minValue;
            this.maxValue = maxValue;
            // Runs before type is assigned; the setter only needs minValue, maxValue and the
            // already initialised innerSlider.
            Value = initialValue;
            this.type = type;

            Content = CreateLayout();
            EnableInnerSliderEvents();
        }

        private void EnableInnerSliderEvents()
        {
            innerSlider.MouseEnter += (o, e) => { hovered = true; };
            innerSlider.MouseLeave += (o, e) => { hovered = false; };

            innerSlider.MouseDown += InnerSlider_MouseDown;
            innerSlider.MouseUp += InnerSlider_MouseUp;
        }

        private void InnerSlider_ValueChanged(object sender, EventArgs e)
        {
            // this is tracked only when user drags, otherwise we would cause too much noise
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        private void InnerSlider_MouseUp(object sender, MouseEventArgs e)
        {
            // A mouse up that follows a click jump, with no drag started, changes nothing.
            if (dragging == false)
                return;

            dragging = false;
            SliderDragEnd?.Invoke(this, EventArgs.Empty);
            // Unsubscribing ends the forwarding, so later programmatic changes to the inner slider
            // stay silent.
            innerSlider.ValueChanged -= InnerSlider_ValueChanged;
        }

        private void InnerSlider_MouseDown(object sender, MouseEventArgs e)
        {
            // this is only for changing the drag values
            if (hovered == false)
                return;

            bool change = false;

            // check if we are in the slider
            if (e.Location.X >= 0 &&
               e.Location.X <= innerSlider.Width)
            {
                // we clicked on the slider itself, quickly change it's value to fit the cursor
                // if there is more than a small difference (3) between the values 
                var left = 0;
                var right = innerSlider.Width;
                // Maps the click's X across the slider width onto 0..100. For example, width 200
                // and X 100 give 50; with the thumb at 40, the gap of 10 exceeds 3, so the thumb
                // jumps to 50.
                var val = (int)Remap(e.Location.X, left, right, innerSlider.MinValue, innerSlider.MaxValue);


                if (Math.Abs(val - innerSlider.Value) > 3)
                {
                    innerSlider.Value = val;
                    change = true;

                    // Fire click event
                    ValueChanged?.Invoke(this, EventArgs.Empty);
                }
            }
     
            // A click outside the width, or within 3 of the current value, is treated as the start
            // of a drag.
            if (change == false)
            {
                // start dragging
                dragging = true;
                SliderDragStart?.Invoke(this, EventArgs.Empty);
                innerSlider.ValueChanged += InnerSlider_ValueChanged;
            }
        }

        private Control CreateLayout()
        {
            var layout = new TableLayout(1, 2) { Padding = UIStyles.layout_ExpandedPadding };

            var itemLayouts = new TableLayout(3, 1);

            var minLbl = new Label() { Text = minValue.ToString(), Style = "ApeLabel" };
            var maxLbl = new Label() { Text = maxValue.ToString(), Style = "ApeLabel", TextAlignment = TextAlignment.Right };

            // The centre label shows the data type's name, greyed out, between the min and max
            // labels.
            var value = new Label()
            {
                Text = type.ToString(),
                Style = "ApeLabel",
                TextAlignment = TextAlignment.Center,
                Enabled = false
            };

            itemLayouts.Add(minLbl, 0, 0);
            itemLayouts.Add(value, 1, 0);
            itemLayouts.Add(maxLbl, 2, 0);

            itemLayouts.SetColumnScale(1, true);

            layout.Add(itemLayouts, 0, 0);
            layout.Add(innerSlider, 0, 1);
            layout.SetColumnScale(0, true);

            return layout;
        }
        
        private double GetSliderValue()
        {
            // return scaled value
            double value = Remap(innerSlider.Value, 0, 100, minValue, maxValue);

            // Math.Round's default rounds halves to even. For example, inner 35 over range 0..10
            // gives 3.5, which rounds to 4; Even keeps 4, while Odd sees a remainder of 0 and
            // steps down to 3.
            switch (type)
            {
                case SliderDataType.Double:
                    break;
                case SliderDataType.Integer:
                    value = Math.Round(value);
                    break;
                case SliderDataType.Even:
                    value = Math.Round(value);

                    if (value % 2d != 0d)
                        value--;
                    break;
                case SliderDataType.Odd:
                    value = Math.Round(value);

                    if (value % 2d != 1d)
                        value--;
                    break;
            }

            return value;
        }

        private void SetSliderValue(double value)
        {
            // The cast truncates toward zero, so 2.57 in range 0..10 maps to 25.7 and sets 25.
            innerSlider.Value = (int)Remap(value, minValue, maxValue, 0, 100);
        }

        // https://stackoverflow.com/a/3451507
        static double Remap(double value, double from1, double to1, double from2, double to2)
        {
            // Linear map from from1..to1 onto from2..to2; for example, Remap(50, 0, 100, 0, 10) is
            // 50/100*10+0 = 5.
            return (value - from1) / (to1 - from1) * (to2 - from2) + from2;
        }
    }
}
