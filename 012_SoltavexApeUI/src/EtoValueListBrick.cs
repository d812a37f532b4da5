/*
 * Shows a DropDownListBinder as a label beside a value list and keeps the selected index in step
 * with the binder. The constructor first resets an out-of-range stored value to zero. If the
 * binder then needs an update, the constructor modifies the adapter's definition and redraws.
 * Later selections arrive through SelectedIndex: on any property change, the brick compares it
 * with the binder's value and, when they differ, writes it back and runs the same update. Content
 * is set only when the binder's ShowControl is true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Rhino.FileIO;
using Rhino;
using Rhino.DocObjects;

using Eto.Drawing;
using Eto.Forms;

using Soltavex.Ape.Core.Elements.UIAdapters;
using Soltavex.Ape.RhinoUtils;

using ApeCommon.Adapters;
using ApeCommon.Data.Tables;

using static Soltavex.Ape.UI.EtoUIProperties;
using static Soltavex.Ape.Core.Elements.UIAdapters.DropDownListBinder;
using System.Security.Policy;

namespace Soltavex.Ape.UI
{
    public class EtoValueListBrick : EtoBrickBase<List<int>>
    {
        private List<int> tempValue;
        private int tempIndex;
        /// <summary>
        /// Both setters raise PropertyChanged only when the value changes. For the list, the
        /// comparison is by reference, so a new list with equal contents still counts as a change.
        /// </summary>
        public List<int> BrickIndex
        {
            get => tempValue;
            set
            {
                if (tempValue != value)
                {
                    tempValue = value;
                    OnPropertyChanged(nameof(BrickIndex));
                }
            }
        }
        public int SelectedIndex
        {
            get => tempIndex;
            set
            {
                if (tempIndex != value)
                {
                    tempIndex = value;
                    OnPropertyChanged(nameof(SelectedIndex));
                }
            }
        }
        public DropDownListBinder DropBinder
        {
            get
            {
                int l = BinderIndex;
                int? e = Adapter?.ControlBinders?.Count;
                if (!(l < e)) return null;

                // Returns null when the adapter or its list is null, when the index is out of
                // range, or when the entry is not a DropDownListBinder. The constructor reads it
                // without a check.
                return Adapter?.ControlBinders[BinderIndex] as DropDownListBinder;
            }
        }
        public EtoValueListBrick(int binderIndex, IUIAdapter elemadapter)
        {
            Adapter = elemadapter;
            BinderIndex = binderIndex;

            // A stored index of 5 with 3 items is reset to 0, and the binder is flagged. A
            // negative value passes this check unchanged.
            if (DropBinder.Value >= DropBinder.ValueItems.Count)
            {
                DropBinder.Value = 0;
                BrickIndex = new List<int>() { 0 };
                DropBinder.NeedsUpdate = true;
            }
            // SelectedIndex is set before the PropertyChanged handler is attached, so this first
            // sync does not write back to the binder.
            SelectedIndex = DropBinder.Value;

            if (DropBinder.NeedsUpdate)
            {
                IRhinoUIAdapter _uiAdapter = (IRhinoUIAdapter)Adapter;
                ApeDefinitionTable.Modify(Adapter, _uiAdapter.UpdateAllInstances, true);
                RhinoDoc.ActiveDoc.Views.Redraw();
            }

            TableLayout brickLayout = GetLayout(this);
            brickLayout.Styles.Add<Label>(null, label =>
            {
                label.BackgroundColor = Colors.Transparent;
                label.TextColor = Color.FromArgb(100, 100, 100, 255);
                label.Font = EtoUIProperties.ExpanderFont;
            });

            // The handler runs for every property name. Comparing the two indices means that only
            // a real mismatch updates the binder and the definition.
            PropertyChanged += (o, e) =>
            {
                if (SelectedIndex != DropBinder.Value)
                {
                    DropBinder.Value = SelectedIndex;
                    IRhinoUIAdapter _uiAdapter = (IRhinoUIAdapter)Adapter;
                    ApeDefinitionTable.Modify(Adapter, _uiAdapter.UpdateAllInstances, true);
                    RhinoDoc.ActiveDoc.Views.Redraw();
                }
            };
            Padding = new Padding(0);
            // With ShowControl false the brick keeps no content, although the reset and the update
            // above still run.
            if (DropBinder.ShowControl)
                Content = GetBrickBorderLayout(brickLayout);
        }

        TableLayout GetLayout(EtoValueListBrick brick)
        {
            TableLayout double_TLP = new TableLayout(2, 1)
            { Padding = new Padding(0) };
            ApeEtoCustomLabelExpanded labelExpanded = new ApeEtoCustomLabelExpanded($"{brick.DropBinder.Name}");
            // The value list writes selections back through SelectedIndex, which is found by
            // reflection on the brick's runtime type.
            ApeEtoCustomValueList idList_D = new ApeEtoCustomValueList(
                brick, brick.GetType().GetProperty("SelectedIndex"),
                brick.DropBinder.ValueItems, brick.SelectedIndex);

            double_TLP.Add(labelExpanded, new Point(0, 0));
            double_TLP.Add(idList_D, new Point(1, 0));

            double_TLP.SetColumnScale(0, true);
            double_TLP.SetColumnScale(1, true);
            double_TLP.SetRowScale(0, true);

            return double_TLP;
        }
    }
}
