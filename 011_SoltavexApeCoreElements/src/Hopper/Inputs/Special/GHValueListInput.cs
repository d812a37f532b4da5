/*
 * Mirrors a Grasshopper value list as a list of GHValueListItem records, each holding an item's
 * name, selection state and position. LoadValues rebuilds that list from the Grasshopper list when
 * the component is loaded or first read. Toggle, select, next and previous actions change the
 * Grasshopper list, expire its solution so the definition recomputes, and then call RefreshList to
 * copy the selection flags back by index. The list mode is serialized and chooses whether a
 * drop-down binder is offered.
 */
using ApeCommon.Adapters;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Soltavex.Ape.CommonUtils;
using Soltavex.Ape.Core.Elements.UIAdapters;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Soltavex.Ape.Core.Elements.Hopper.Inputs.Special
{
    [Serializable]
    public class GHValueListInput : GHInputBase
    {
        #region - Properties -
        /// <summary>
        /// Persisted through GetObjectData; when the stored mode is CheckList, LoadComponent
        /// replaces it with the Grasshopper list's own mode.
        /// </summary>
        public GH_ValueListMode ValueListMode { get; private set; }
        public GH_ValueList GH_ValueList => GrasshopperComponent as GH_ValueList;
        /// <summary>
        /// Null when Value is not a list of GHValueListItem.
        /// </summary>
        public List<GHValueListItem> ValueItems => Value as List<GHValueListItem>;
        #endregion

        #region - Constructors -
        /// <summary>
        /// Create a new Ape Input item for this Grasshopper ValueList.
        /// </summary>
        /// <param name="gH_ValueList">The Grasshopper ValueList that corresponds to this Ape Input item.</param>
        public GHValueListInput(GH_ValueList gH_ValueList) : base(gH_ValueList)
        {
            // Marks this input as a value list.
            InputType = GHInputDataType.ValueList;
        }

        /// <summary>
        /// Deserialising constructor for GHValueListInput
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected GHValueListInput(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
            // A missing ValueListMode entry leaves the property at its default instead of failing.
            foreach (System.Runtime.Serialization.SerializationEntry entry in info)
            {
                if (entry.Name == nameof(ValueListMode))
                    ValueListMode = info.GetValue<GH_ValueListMode>(entry.Name);
            }
        }
        #endregion

        #region - Overrides -
        protected override void Initialize(IGH_DocumentObject gH_DocumentObject)
        {
            base.Initialize(gH_DocumentObject);
        }

        public override void LoadComponent(GH_Document gH_Document)
        {
            base.LoadComponent(gH_Document);
            // The mode is copied only when it is CheckList, so a stored Sequence, Cycle or
            // DropDown mode is kept as it is.
            if (GH_ValueList != null && ValueListMode == GH_ValueListMode.CheckList)
                ValueListMode = GH_ValueList.ListMode;

            // The items are rebuilt after the base load, so they match the list found in the
            // document.
            LoadValues();
        }

        protected override void GetInitialValue()
        {
            base.GetInitialValue();
            LoadValues();
        }

        void LoadValues()
        {
            // get value - List<GH_ValueListItem>
            List<GHValueListItem> valList = new List<GHValueListItem>();
            // When there is no Grasshopper list or it has no items, value becomes an empty list
            // rather than null.
            if (GH_ValueList?.ListItems != null)
            {
                // Get current list of values
                for (int i = 0; i < GH_ValueList.ListItems.Count; i++)
                {
                    var item = GH_ValueList.ListItems[i];
                    // add our own inner GH value list item
                    GHValueListItem vl = new GHValueListItem(this, item.Name, item.Selected, i);
                    valList.Add(vl);
                }
            }
            // The list is written to the value field directly, not through AssignValue.
            value = valList;
        }

        protected override void AssignValue(object val)
        {
            base.AssignValue(val);
        }

        internal void RefreshList()
        {
            // ValueItems must hold at least as many entries as ListItems, as LoadValues leaves it;
            // otherwise the indexer throws. Only Selected is copied, so names are not refreshed
            // here.
            for (int i = 0; i < GH_ValueList.ListItems.Count; i++)
            {
                ValueItems[i].Selected = GH_ValueList.ListItems[i].Selected;
            }
        }

        internal void ToggleItem(int index)
        {
            // The change is made first and the solution expired before RefreshList reads the flags
            // back; the other item actions below follow the same order.
            GH_ValueList.ToggleItem(index);
            GH_ValueList.ExpireSolution(true);
            RefreshList();
        }

        private void SelectItem(int index)
        {
            GH_ValueList.SelectItem(index);
            GH_ValueList.ExpireSolution(true);
            RefreshList();
        }

        public void UpdateSelectedItem(int index)
        {
            SelectItem(index);
        }

        /// <summary>
        /// Returns the lowest selected index, so a list with several items selected reports only
        /// the first; -1 means none is selected.
        /// </summary>
        public int GetSelectedItemIndex()
        {
            // iterate through list of values to find out selected item
            for (int i = 0; i < GH_ValueList.ListItems.Count; i++)
            {
                if (GH_ValueList.ListItems[i].Selected)
                    return i;
            }

            // No item selected?
            return -1;
        }

        internal void NextItem()
        {
            GH_ValueList.NextItem();
            GH_ValueList.ExpireSolution(true);
            RefreshList();
        }

        internal void PreviousItem()
        {
            GH_ValueList.PrevItem();
            GH_ValueList.ExpireSolution(true);
            RefreshList();
        }

        public override IControlBinder GetControlBinder(int displayOrder, IUIAdapter owner)
        {
            // SelectItem is found by name with NonPublic | Instance, so renaming it or making it
            // public would make this lookup return null.
            MethodInfo minfo = typeof(GHValueListInput).GetMethod(nameof(SelectItem), BindingFlags.NonPublic | BindingFlags.Instance);

            // Sequence, Cycle and DropDown lists all get the same drop-down, seeded with the
            // selected index and the item names; every other mode, including CheckList, gets no
            // binder.
            if (ValueListMode == GH_ValueListMode.Sequence || ValueListMode == GH_ValueListMode.Cycle)
                return new DropDownListBinder(Name, Group, GetSelectedItemIndex(), displayOrder, ControlType.DropDown, this, IsParent, null, minfo, ValueItems.Select(x => x.Name).ToList(), owner);

            if (ValueListMode == GH_ValueListMode.DropDown)
                return new DropDownListBinder(Name, Group, GetSelectedItemIndex(), displayOrder, ControlType.DropDown, this, IsParent, null, minfo, ValueItems.Select(x => x.Name).ToList(), owner);

            else return null;
        }

        public override CommandLineResult SetFromRhinoCommandLine(Rhino.RhinoDoc doc, Rhino.Geometry.Transform transform)
        {
            //Get user to go into grasshopper and change it.
            return CommandLineResult.Default;
        }

        public override GHInputDataTypeHint GetDataType()
        {
            return GHInputDataTypeHint.ValueList;
        }

        public override IEnumerable<IGH_Goo> GetGooCollection()
        {
            // Every item's index is emitted, selected or not.
            return ValueItems.Select(vi => new GH_Integer(vi.Index));
        }

        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
            // Written so the deserializing constructor can restore the mode.
            info.AddValue(nameof(ValueListMode), ValueListMode);
        }
        #endregion
    }

    [Serializable]
    public class GHValueListItem
    {
        #region - Properties -
        /// <summary>
        /// Back reference to the input that built this item.
        /// </summary>
        internal GHValueListInput Owner { get; private set; }
        public string Name { get; private set; }
        public bool Selected { get; internal set; }
        /// <summary>
        /// Position in the Grasshopper list when the item was loaded; GetGooCollection outputs this
        /// value.
        /// </summary>
        internal int Index { get; private set; }
        #endregion

        #region - Constructors -
        internal GHValueListItem(GHValueListInput owner, string name, bool selected, int index)
        {
            Owner = owner;
            Name = name;
            Selected = selected;
            Index = index;
        }

        internal GHValueListItem() { }
        #endregion
    }
}
