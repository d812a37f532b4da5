/*
 * Base for pick-button binders whose value is a list; it allows at most one item when PickMultiple
 * is false.
 */
using ApeCommon;
using System.Collections.Generic;
using System.Reflection;

namespace ApeCommon.Adapters
{
	public abstract class PickerBinder<T> : ControlBinder<List<T>>
	{
		public bool PickMultiple { get; protected set; }
		public PickerBinder(string name, string controlGroup, List<T> value, bool pickMultiple, int displayOrder, object concerningObject, bool isParent, PropertyInfo pInfo, IUIAdapter owner) : base(name, controlGroup, value, displayOrder, ControlType.PickButton, concerningObject, isParent, pInfo, owner)
		{
			PickMultiple = pickMultiple;
			// A single-pick list may hold zero or one item, and two or more throw. UpdateValue
			// repeats this check because Value can be replaced later.
			if (!PickMultiple && value.Count > 1)
				throw new System.ArgumentException("List count cannot be more than 1, when PickMultiple set to false");
		}

		public override void UpdateValue()
		{
			if (value == null)
				throw new System.ArgumentNullException("value", "Assigned value is null");
			if (!PickMultiple && value.Count > 1)
				throw new System.ArgumentException("List count cannot be more than 1, when PickMultiple set to false");
			base.UpdateValue();

		}
	}
}
