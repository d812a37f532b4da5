namespace Soltavex.Ape.UI
{
    using System;
    using System.Linq;
    using ApeCommon.Adapters;
    using ApeCommon.Data.Tables;
    using Eto.Drawing;
    using Eto.Forms;

    /// <summary>
    /// Brick class for a boolean toggle parameter.
    /// </summary>
    public class EtoBooleanBrick : EtoBrickBase<bool>
    {
        /// <summary>
        /// Gets or sets the toggle button.
        /// </summary>
        private Button toggleButton { get; set; }

        /// <summary>
        /// Gets bindings.
        /// </summary>
        public BooleanToggleBinder Binder
        {
            get
            {
                // If the adapter or its binder list is null, the lifted comparison is false and
                // Binder returns null. The constructor then throws on Binder.Value.
                if (this.BinderIndex < this.Adapter?.ControlBinders?.Count)
                {
                    return this.Adapter?.ControlBinders[this.BinderIndex] as BooleanToggleBinder;
                }

                return null;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EtoBooleanBrick"/> class.
        /// </summary>
        /// <param name="uiAdapter"> The UI adapter.</param>
        /// <param name="BinderIndex"> The index of the binder.</param>
        public EtoBooleanBrick(IUIAdapter uiAdapter, int BinderIndex)
        {
            this.Adapter = uiAdapter;
            this.BinderIndex = BinderIndex;

            // Value is seeded before the PropertyChanged handler is attached, so this first
            // assignment does not trigger an instance update.
            this.Value = this.Binder.Value;

            this.HeaderButton = new ApeEtoCustomButton(this.Binder.Value.ToString());
            this.toggleButton = this.HeaderButton.Children.ToList()[0] as Button;
            // ToggleStateCommand builds a new RelayCommand on each read, so this button holds its
            // own instance.
            this.toggleButton.Command = this.ToggleStateCommand;

            // Set local styles.
            this.Styles.Add<Label>(null, label =>
            {
                label.BackgroundColor = Colors.Transparent;
                label.TextColor = Color.FromArgb(100, 100, 100, 255);
                label.Font = EtoUIProperties.ExpanderFont;
            });

            // Replace the content layout.
            this.Content = this.GetBrickBorderLayout(this.GetLayout(this));

            this.PropertyChanged += (o, e) =>
            {
                // The update runs only when the toggle differs from the binder. This skips
                // property notices for other properties that leave the value unchanged.
                if (this.Value != this.Binder.Value)
                {
                    // The binder is updated before Modify, so every instance is rebuilt from the
                    // new value.
                    this.Binder.Value = this.Value;

                    // 0. Get the Adapter
                    IRhinoUIAdapter rhinoUI = (IRhinoUIAdapter)this.Adapter;

                    // 1. Update Definition Value & Add to Modify Stack.
                    ApeDefinitionTable.Modify(this.Adapter, rhinoUI.UpdateAllInstances, true);

                    // 2. Redraw the Document.
                    Rhino.RhinoDoc.ActiveDoc.Views.Redraw();
                }
            };
        }

        /// <summary>
        /// Gets the <see cref="Control"/> layout for the <see cref="EtoBooleanBrick"/>.
        /// </summary>
        /// <param name="brick">The brick.</param>
        /// <returns><see cref="Control"/> to create.</returns>
        private Control GetLayout(EtoBooleanBrick brick)
        {
            TableLayout nameLayout = new TableLayout(2, 1);

            // Setup left label.
            ApeEtoCustomLabelExpanded label = new ApeEtoCustomLabelExpanded(brick.Binder.Name);
            (label.Children.ToList()[0] as Label).Font = EtoUIProperties.ExpanderFont;

            nameLayout.Add(label, new Point(0, 0));
            nameLayout.Add(brick.HeaderButton, new Point(1, 0));
            nameLayout.SetColumnScale(0, true);
            nameLayout.SetColumnScale(1, true);
            nameLayout.SetRowScale(0, true);

            return nameLayout;
        }

        /// <summary>
        /// Toggles the state.
        /// </summary>
        private void ToggleState()
        {
            this.Value = !this.Value;
            // Value is set before the text, so the PropertyChanged handler has already pushed the
            // change to the model by the time the label changes.
            this.toggleButton.Text = this.Value.ToString();
        }

        /// <summary>
        /// Gets relay command for toggle.
        /// </summary>
        public RelayCommand ToggleStateCommand => new RelayCommand(this.ToggleState);
    }
}
