/*
 * Edits a single number through a slider and a numeric text box kept in step, inside a collapsible
 * brick bound to a SliderBinder. Moving the slider copies its value into the box and into Value.
 * The box commits on focus loss or Enter, copying into the slider and Value. The layout keeps the
 * expander and box in a header row and shows the slider in a second row only while expanded.
 */
using System;
using System.Linq;
using ApeCommon.Adapters;
using Eto.Drawing;
using Eto.Forms;
using Soltavex.Ape.Core.Elements.UIAdapters;

namespace Soltavex.Ape.UI
{
    public class EtoSliderBrick : EtoBrickBase<double>
    {
        public ApeEtoCustomNumericTBDouble NumberBox;
        public EtoSlider Slider;
        public SliderBinder Binder => (Adapter?.ControlBinders?.Count > BinderIndex) ? (Adapter?.ControlBinders[BinderIndex] as SliderBinder) : null;
        /// <summary>
        /// Adapter and BinderIndex are set before anything reads Binder, and the box starts from
        /// the binder value rounded to its DecimalPlaces. SetHeader must run before GetLayout,
        /// because the layout places the Expander it creates.
        /// </summary>
        public EtoSliderBrick(IUIAdapter uiAdapter, int BinderIndex) : base()
        {
            Adapter = uiAdapter;
            this.BinderIndex = BinderIndex;
            NumberBox = new ApeEtoCustomNumericTBDouble(Convert.ToDouble(FormatValue(Binder.Value)), true);
            Slider = new EtoSlider(Binder.MinValue, Binder.MaxValue, Binder.Value, Binder.Type);
            IsBrickExpanded = Binder.Expanded;
            SetHeader();
            Slider.ValueChanged += Slider_ValueChanged;
            NumberBox.Children.ToList()[0].LostFocus += NumberBox_Edited;
            // Pressing Enter commits the box value the same way losing focus does.
            NumberBox.Children.ToList()[0].KeyDown += (o, e) =>
            {
                if (e.KeyData == Keys.Enter)
                {
                    NumberBox_Edited(NumberBox, EventArgs.Empty);
                }
            };
            Content = GetBrickBorderLayout(GetLayout());
        }
        private Control GetLayout()
        {
            TableLayout thisLayout = new TableLayout(1, 2);
            TableLayout headerTable = new TableLayout(2, 1);
            headerTable.Add(Expander, new Point(0, 0));
            headerTable.Add(NumberBox, new Point(1, 0));
            headerTable.SetColumnScale(0, true);
            headerTable.SetColumnScale(1, true);
            headerTable.SetRowScale(0, true);
            StackLayout headerContainer = new StackLayout();
            headerContainer.Orientation = Orientation.Vertical;
            headerContainer.HorizontalContentAlignment = HorizontalAlignment.Stretch;
            headerContainer.Items.Add(headerTable);
            StackLayout expandedContainer = new StackLayout();
            expandedContainer.Orientation = Orientation.Vertical;
            expandedContainer.HorizontalContentAlignment = HorizontalAlignment.Stretch;
            expandedContainer.Items.Add(Slider);
            expandedContainer.Padding = new Padding(EtoUIProperties.RowCellHorizontalPadding, 0, EtoUIProperties.MinPadding, 0);
            thisLayout.Add(headerContainer, new Point(0, 0));
            // Row 1 starts empty and unscaled; the slider container is placed there only when the
            // brick is expanded.
            thisLayout.Add(null, new Point(0, 1));
            thisLayout.SetColumnScale(0, true);
            thisLayout.SetRowScale(0, true);
            thisLayout.SetRowScale(1, false);
            if (IsBrickExpanded)
            {
                thisLayout.Add(expandedContainer, 0, 1, true, false);
                thisLayout.SetRowScale(1, true);
            }
            // Each expander toggle swaps row 1 between the slider container and null, with layout
            // suspended around the change.
            this.Expander.PropertyChanged += (o, e) =>
            {
                if (e.PropertyName == "Value")
                {
                    if (IsBrickExpanded)
                    {
                        thisLayout.SuspendLayout();
                        thisLayout.Add(expandedContainer, new Point(0, 1));
                        thisLayout.SetRowScale(1, true);
                        thisLayout.ResumeLayout();
                    }
                    else if (!IsBrickExpanded)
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
            Expander = new ApeEtoCustomExpander(UIGeneralAssemblyMethods.GetLabelHeader(Binder.Name), Binder.Expanded);
            // The two-way binding keeps IsBrickExpanded and the expander's Value in step, which
            // the expander handler in GetLayout reads.
            Expander.Bind<bool>("Value", this, nameof(IsBrickExpanded), DualBindingMode.TwoWay);
        }
        /// <summary>
        /// Writing NumberBox.Value here does not call NumberBox_Edited, which runs only on focus
        /// loss or Enter.
        /// </summary>
        private void Slider_ValueChanged(object sender, EventArgs e)
        {
            double value = Slider.Value;
            NumberBox.Value = value;
            this.Value = value;
        }
        private void NumberBox_Edited(object sender, EventArgs e)
        {
            Slider.Value = NumberBox.Value;
            this.Value = NumberBox.Value;
        }
        /// <summary>
        /// For example, 3.14159 with DecimalPlaces 2 becomes 3.14 before conversion to text.
        /// </summary>
        private string FormatValue(double value)
        {
            return Math.Round(value, Binder.DecimalPlaces).ToString();
        }
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
