/*
 * Shows a SparkBinder from the adapter's binder list as a collapsible brick. Its header holds an
 * expander and a button, and a read-only multiline text area sits below the header while the brick
 * is expanded. The constructor looks up the binder by index, builds the expander bound to
 * IsBrickExpanded, wires the button to refresh the log, and wraps the layout in the brick border.
 * Clicking the button flags the binder, asks it to update, then copies its Log into the text area.
 * BinderIndex must point at a valid SparkBinder before the header is built, because the header
 * reads Binder.Name.
 */
using System;
using System.Linq;
using System.Reflection;

using Eto.Drawing;
using Eto.Forms;

using Soltavex.Ape.Core.Elements.UIAdapters;
using Soltavex.Ape.RhinoUtils;

using ApeCommon.Adapters;
using ApeCommon.Data.Tables;

using Rhino.FileIO;
using static Soltavex.Ape.UI.EtoUIProperties;
using static Soltavex.Ape.Core.Elements.UIAdapters.DropDownListBinder;
using Rhino.UI;
using Rhino.DocObjects;
using System.Dynamic;

namespace Soltavex.Ape.UI
{
    public class EtoSparkBrick : EtoBrickBase<bool>
    {
        /// <summary>
        /// Returns null when the adapter or its list is null, because the nullable comparison is
        /// then false. It also returns null when BinderIndex is not below the count (for example,
        /// index 3 with 3 binders) or when the entry is not a SparkBinder.
        /// </summary>
        protected SparkBinder Binder
        {
            get
            {
                int l = BinderIndex;
                int? e = Adapter?.ControlBinders?.Count;
                if (!(l < e)) return null;

                return Adapter?.ControlBinders[BinderIndex] as SparkBinder;
            }
        }

        protected TextArea LogBox { get; set; }

        public EtoSparkBrick(IUIAdapter uIAdapter, int binderIndex)
        {
            Adapter = uIAdapter;
            BinderIndex = binderIndex;
            // The log area starts empty and is read-only, so only UpdateLogBox ever fills it.
            LogBox = UIGeneralAssemblyMethods.GetTextBoxMultiline("", false);
            LogBox.ReadOnly = true;
            SetHeader();
            HeaderButton = new ApeEtoCustomButton($"{Binder.Name}");
            // The handler is attached to the button's first child control, so the button must have
            // at least one child or ToList()[0] throws.
            HeaderButton.Children.ToList()[0].MouseDown += UpdateLogBox;
            Content = GetBrickBorderLayout(GetLayout(this));
        }

        void SetHeader()
        {
            Expander = new ApeEtoCustomExpander(UIGeneralAssemblyMethods.GetLabelHeader($"{Binder.Name}"), Binder.Expanded);
            // Ties the expander's Value to IsBrickExpanded, which GetLayout reads both for the
            // initial state and in its change handler.
            Expander.Bind(e => e.Value, this, e => e.IsBrickExpanded);
        }

        static Eto.Forms.Control GetLayout(EtoSparkBrick brick)
        {
            // Uses one column and two rows: row 0 holds the header, and row 1 holds the log
            // container only while expanded and null otherwise.
            TableLayout brickLayout = new TableLayout(1, 2);

            TableLayout header = new TableLayout(2, 1);
            header.Add(brick.Expander, new Point(0, 0));
            header.Add(brick.HeaderButton, new Point(1, 0));
            header.SetColumnScale(0, true);
            header.SetColumnScale(1, true);
            header.SetRowScale(0, true);

            StackLayout sl_h = new StackLayout();
            sl_h.Orientation = Orientation.Vertical;
            sl_h.HorizontalContentAlignment = HorizontalAlignment.Stretch;
            sl_h.Items.Add(header);

            StackLayout expandedContainer = new StackLayout();
            expandedContainer.Orientation = Orientation.Vertical;
            expandedContainer.HorizontalContentAlignment = HorizontalAlignment.Stretch;
            expandedContainer.Items.Add(brick.LogBox);

            brickLayout.Add(sl_h, new Point(0, 0));
            // Row 1 starts empty and unscaled; the initial expanded state is applied afterwards,
            // once the row scales are set.
            brickLayout.Add(null, new Point(0, 1));

            brickLayout.SetColumnScale(0, true);
            brickLayout.SetRowScale(0, true);

            brickLayout.SetRowScale(1, false);

            if (brick.IsBrickExpanded)
            {
                brickLayout.Add(expandedContainer, 0, 1, true, false);
                brickLayout.SetRowScale(1, true);
            }

            // Swaps the log container into or out of row 1 each time the expander's Value changes.
            // Suspending layout makes the add and the rescale land as one update.
            brick.Expander.PropertyChanged += (o, e) =>
            {
                if (e.PropertyName == "Value")
                {
                    if (brick.IsBrickExpanded)
                    {
                        brickLayout.SuspendLayout();
                        brickLayout.Add(expandedContainer, new Point(0, 1));
                        brickLayout.SetRowScale(1, true);
                        brickLayout.ResumeLayout();
                    }
                    else if (!brick.IsBrickExpanded)
                    {
                        brickLayout.SuspendLayout();
                        brickLayout.Add(null, new Point(0, 1));
                        brickLayout.SetRowScale(1, false);
                        brickLayout.ResumeLayout();
                    }
                }
            };
            return brickLayout;
        }

        protected void UpdateLogBox(object o, EventArgs e)
        {
            // The binder is flagged and updated before its Log is read, so the text area shows the
            // log as it stands after this update.
            Binder.NeedsUpdate = true;
            Binder.UpdateValue();
            LogBox.Text = Binder.Log;
        }
    }
}
