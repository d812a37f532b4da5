/*
 * Connects a slider control binder of a UI adapter to an EtoSliderBrick, with two-way bindings on
 * the value and on the expanded state. Every property change runs Handler, which stores the
 * expansion state. When the value differs from the binder's, Handler writes it and either modifies
 * the definition or, while a slider is dragged, shows only the dynamic preview. Drag start and end
 * set a flag on the document's ApePanel, and drag end pushes the final slider value through Value.
 */
using ApeCommon.Adapters;
using ApeCommon.Data.Tables;
using Soltavex.Ape.Core.Elements.UIAdapters;
using Soltavex.Ape.UI;
using System;
using System.ComponentModel;
using Eto.Forms;

namespace Soltavex.Ape
{
    public class BridgeSlider : IEtoBridge, INotifyPropertyChanged
    {
        #region Private members

        double tempValue;
        bool tempExpanded;
        EtoSlider slider;
        ApeEtoCustomNumericTBDouble numberBox;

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
        /// Value
        /// </summary>
        public double Value
        {
            get { return tempValue; }
            set
            {
                // Raises PropertyChanged, and therefore Handler, only when the value actually
                // changes.
                if (tempValue != value)
                {
                    tempValue = value;
                    OnPropertyChanged();
                }
            }
        }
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
        public IControlBinder ControlBinder => Adapter.ControlBinders[BinderIndex];
        public string ControlGroup { get; set; }
        public string ControlName { get; set; }
        public Control EtoControl { get; set; }
        public IUIAdapter Adapter { get; set; }

        #endregion

        #region Constructors

        public BridgeSlider(int binderIndex, IUIAdapter elemadapter)
        {
            Adapter = elemadapter;
            BinderIndex = binderIndex;
            // Seeds the backing field directly, so the initial value raises no change
            // notification.
            tempValue = (ControlBinder as SliderBinder).Value;
            ControlName = ControlBinder.Name;
            ControlGroup = ControlBinder.ControlGroup;
            IsExpanded = ControlBinder.Expanded;

            FillPackageEto(this);

            var brick = (EtoSliderBrick)EtoControl;

            brick.Bind<double>("Value", this, nameof(Value),
                DualBindingMode.TwoWay);
            brick.Bind<bool>("IsBrickExpanded", this, nameof(IsExpanded),
                DualBindingMode.TwoWay);
            // Attached after the bindings are set up, so from here on every change pushed by the
            // brick reaches the binder.
            this.PropertyChanged += Handler; 

            numberBox = brick.NumberBox;
            slider = brick.Slider;

            slider.SliderDragStart += Slider_SliderDragStart;
            slider.SliderDragEnd += Slider_SliderDragEnd;
        }
        #endregion

        #region Methods
        void Handler(object sender, PropertyChangedEventArgs e)
        {
            var binder = ControlBinder as SliderBinder;
            var brick = EtoControl as EtoSliderBrick;
            binder.Expanded = brick.IsBrickExpanded;

            // Expansion-only changes stop here because the value already matches the binder; only
            // real value changes go on to a recompute.
            if (Value == binder.Value) return;

            // The drag flag lives on the document's ApePanel, so every slider bridge of that
            // document shares it.
            var panel = Rhino.UI.Panels.GetPanel<ApePanel>(SoltavexApePlugIn.Doc);

            binder.Value = Value;

            if (!panel.isSliderDragging)
            {
                binder.Expanded = brick.IsBrickExpanded;
                ApeDefinitionTable.Modify(Adapter, false, true);
                SoltavexApePlugIn.Doc.Views.Redraw();
            }
            else
            {
                // While the adapter is paused, the preview is skipped and PendingUpdate records
                // that one is owed; the binder already holds the new value.
                if (Adapter.PauseUpdate)
                {
                    Adapter.PendingUpdate = true;
                    return;
                }

                binder.Expanded = brick.IsBrickExpanded;
                Data.DynamicConduitDisplayer.Display(Adapter);
                SoltavexApePlugIn.Doc.Views.Redraw();
            }
        }
        internal void FillPackageEto(IEtoBridge emptyPackage)
        {
            var binder = emptyPackage.Adapter.ControlBinders[BinderIndex];
            if (binder is SliderBinder)
            {
                getSliderContentEto(emptyPackage as BridgeSlider);
            }

            return;
        }
        /// <summary>
        /// Drops the adapter reference and disposes the brick; ControlBinder reads through Adapter
        /// and cannot be used afterwards.
        /// </summary>
        public void Dispose()
        {
            Adapter = null;
            EtoControl.Dispose();
            EtoControl = null;
        }
        static private void getSliderContentEto(BridgeSlider bridge)
        {
            var sliderLayout = new EtoSliderBrick(bridge.Adapter, bridge.BinderIndex);
            bridge.EtoControl = sliderLayout;
        }
        private void Slider_SliderDragEnd(object sender, EventArgs e)
        {
            // Cleared before the value is assigned, so a change made here goes through Handler's
            // non-dragging path and modifies the definition.
            Rhino.UI.Panels.GetPanel<ApePanel>(SoltavexApePlugIn.Doc).isSliderDragging = false;

            var val = slider.Value;

            // Copies the final slider value into the number box and into Value; if Value already
            // equals it, no change event is raised.
            numberBox.Value = val;
            this.Value = val;
        }

        private void Slider_SliderDragStart(object sender, EventArgs e)
        {
            Rhino.UI.Panels.GetPanel<ApePanel>(SoltavexApePlugIn.Doc).isSliderDragging = true;
        }

        #endregion
    }
}
