/*
 * Bridges connect one control binder of a UI adapter, chosen by BinderIndex, to an Eto control.
 * Value and IsBrickExpanded raise PropertyChanged so Eto bindings can follow them. Each subclass
 * constructor sets Adapter and BinderIndex first, then builds its control, because ControlBinder
 * and its derived names read through both of them. The colour bridge redraws a preview while its
 * picker is dragged. The block-picker bridge pushes picked instances into its binder and modifies
 * the definition table.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Grasshopper.Kernel;
using System.Runtime.CompilerServices;
using ApeCommon.Adapters;
using Soltavex.Ape.UI;
using Eto.Forms;

namespace Soltavex.Ape
{
    class BridgeBase<T> : IEtoBridge, INotifyPropertyChanged
    {
        List<T> tempValue;
        /// <summary>
        /// The setter raises PropertyChanged named "Value" on every assignment, even when the same
        /// list is assigned again.
        /// </summary>
        public List<T> Value
        {
            get
            {
                return tempValue;
            }
            set
            {
                tempValue = value;
                OnPropertyChanged();
            }
        }

        bool tempIsBrickExpanded;
        public bool IsBrickExpanded
        {
            get
            {
                return tempIsBrickExpanded;
            }
            set
            {
                tempIsBrickExpanded = value;
                OnPropertyChanged();
            }
        }

        public int BinderIndex { get; set; }
        /// <summary>
        /// ControlBinder, ControlGroup and ControlName look up Adapter.ControlBinders[BinderIndex]
        /// on every read, so Adapter and BinderIndex must be set before any of them is used.
        /// </summary>
        public IControlBinder ControlBinder => Adapter.ControlBinders[BinderIndex];

        public string ControlGroup => Adapter.ControlBinders[BinderIndex].ControlGroup;
        public string ControlName => Adapter.ControlBinders[BinderIndex].Name;
        /// <summary>
        /// Unlike IsBrickExpanded, this plain property raises no change notification.
        /// </summary>
        public bool IsExpanded { get; set; }
        public Eto.Forms.Control EtoControl { get; set; }
        public IUIAdapter Adapter { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    internal class BridgeColorNew : BridgeBase<System.Drawing.Color>
    {
        public BridgeColorNew(IUIAdapter elemadapter, int binderIndex)
        {
            Adapter = elemadapter;
            BinderIndex = binderIndex;
            // This reads ControlBinder, so it must come after Adapter and BinderIndex are
            // assigned.
            IsExpanded = ControlBinder.Expanded;
            EtoControl = new EtoColorBrick(elemadapter, binderIndex);

            EtoColorBrick brick = (EtoColorBrick)EtoControl;
            // The lambda captures brick so the handler can write the picked colour back into this
            // brick.
            brick.Picker.ValueChanged += (object o, System.EventArgs e) => { Picker_ValueChanged(o, e, brick); };
        }

        private void Picker_ValueChanged(object sender, System.EventArgs e, EtoColorBrick brick)
        {
            // Each change stores the colour in the brick. A redraw follows only while dragging: if
            // the adapter is paused, PendingUpdate is set instead and nothing is displayed.
            if (sender is EtoColorPickerButton colorPickerButton)
            {
                brick.Value = colorPickerButton.Value;

                if (colorPickerButton.IsDragging)
                {
                    if (Adapter.PauseUpdate)
                    {
                        Adapter.PendingUpdate = true;
                        return;
                    }
                    else
                    {
                        Data.DynamicConduitDisplayer.Display(Adapter);
                        SoltavexApePlugIn.Doc.Views.Redraw();
                    }
                }
            }
        }
    }

    internal partial class BridgeSpark : BridgeBase<bool>
    {
        bool tempExpanded;
        /// <summary>
        /// Declares its own IsExpanded, hiding the base property. This one raises PropertyChanged
        /// when set.
        /// </summary>
        public bool IsExpanded
        {
            get
            {
                return tempExpanded;
            }
            set
            {
                tempExpanded = value;
                OnPropertyChanged();
            }
        }

        public BridgeSpark(int binderIndex, IUIAdapter elemadapter)
        {
            Adapter = elemadapter;
            BinderIndex = binderIndex;
            IsExpanded = ControlBinder.Expanded;
            // This runs after BinderIndex and Adapter are set, because FillPackageEto indexes the
            // adapter's binders.
            FillPackageEto(this);

            // EtoControl stays null unless the binder is a SparkBinder set to be shown, and in
            // that case no binding is made.
            EtoSparkBrick brick = EtoControl as EtoSparkBrick;
            brick?.Bind<bool>("IsBrickExpanded", this, "IsExpanded", Eto.Forms.DualBindingMode.TwoWay);
            PropertyChanged += (object o, PropertyChangedEventArgs e) => { };
        }

        public void FillPackageEto(IEtoBridge emptyPackage)
        {
            // A control is built only for a SparkBinder whose ShowControl is true.
            if (emptyPackage.Adapter.ControlBinders[BinderIndex] is Core.Elements.UIAdapters.SparkBinder && ControlBinder.ShowControl)
            {
                getTriggerContentEto(emptyPackage as BridgeSpark);
            }
        }
    }

    internal class BridgePickBlock : BridgeBase<Rhino.DocObjects.InstanceObject>
    {
        public BridgePickBlock(int binderIndex, IUIAdapter elemadapter)
        {
            Adapter = elemadapter;
            BinderIndex = binderIndex;

            IsExpanded = ControlBinder.Expanded;

            FillPackageEto(this);


            ApePickBlockBrick brick = (ApePickBlockBrick)EtoControl;
            // The two-way binding copies the brick's BrickInstance into Value, and that raises
            // PropertyChanged.
            EtoControl.Bind<List<Rhino.DocObjects.InstanceObject>>("BrickInstance", this, "Value", Eto.Forms.DualBindingMode.TwoWay);
            // The handler runs for every property change, IsBrickExpanded included. It stops early
            // when Value is the same list reference as the binder's, because == on lists compares
            // references.
            PropertyChanged += (object o, PropertyChangedEventArgs e) =>
            {
                Core.Elements.UIAdapters.BlockInstancePickerBinder binder = ControlBinder as Core.Elements.UIAdapters.BlockInstancePickerBinder;
                ApePanel apePanelPlugin = Rhino.UI.Panels.GetPanel<ApePanel>(SoltavexApePlugIn.Doc);

                if (Value == binder.Value)
                    return;

                // The binder and the brick are updated before the definition table is modified
                // from the adapter. After that, the panel's selected block is selected again and
                // the views are redrawn.
                binder.Value = this.Value;
                brick.Binder = binder;

                ApeCommon.Adapters.IRhinoUIAdapter ra = (ApeCommon.Adapters.IRhinoUIAdapter)Adapter;
                ApeCommon.Data.Tables.ApeDefinitionTable.Modify(Adapter, ra.UpdateAllInstances, true);

                SoltavexApePlugIn.Doc.Objects.Select(apePanelPlugin.selectedBlock.Id);
                SoltavexApePlugIn.Doc.Views.Redraw();
            };
        }

        public void FillPackageEto(IEtoBridge emptyPackage)
        {
            if (emptyPackage.Adapter.ControlBinders[BinderIndex] is Core.Elements.UIAdapters.BlockInstancePickerBinder)
            {
                getPickBlockBrick(emptyPackage as BridgePickBlock);
            }
        }
        private static void getPickBlockBrick(BridgePickBlock bridge)
        {
            // The brick is built from the adapter's binder at BinderIndex, cast to
            // BlockInstancePickerBinder.
            ApePickBlockBrick ctrl = new ApePickBlockBrick((Core.Elements.UIAdapters.BlockInstancePickerBinder)bridge.ControlBinder);
            bridge.EtoControl = ctrl;
        }
    }

    internal class BridgeFilePath : BridgeBase<string>
    {
        public BridgeFilePath(int binderIndex, IUIAdapter elemadapter)
        {
            Adapter = elemadapter;
            BinderIndex = binderIndex;
            EtoControl = new EtoFilePathBrick(elemadapter, binderIndex);
        }
    }
}
