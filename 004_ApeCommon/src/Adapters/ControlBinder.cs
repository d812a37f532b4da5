/*
 * Links one UI control to a property of ConcerningObject. An edit stores the new value and raises
 * NeedsUpdate, and UpdateValue later writes it through reflection and clears the flag. Subclasses
 * override UpdateValue to check, convert or transform the value before or around that write.
 */
using ApeCommon;
using ApeCommon.Adapters;
using System.Reflection;

namespace ApeCommon.Adapters
{
	public class ControlBinder<T> : IControlBinder
	{
		public string Name { get; set; }
		public string ControlGroup { get; set; }
		protected IUIAdapter owner;
		protected T value;
		/// <summary>
		/// Setting Value marks the binder dirty. The constructor writes the field directly, so a
		/// new binder starts clean, with ShowControl on and Expanded and ReadOnly off.
		/// </summary>
		public virtual T Value
		{
			get
			{
				return value;
			}
			set
			{
				this.value = value;
				NeedsUpdate = true;
			}
		}
		public int DisplayOrder { get; set; }
		public ControlType ControlType { get; protected set; }
		public object ConcerningObject { get; protected set; }
		public PropertyInfo PropertyInfo { get; protected set; }

		public bool NeedsUpdate { get; set; }
		public bool Expanded { get; set; }
		public bool ShowControl { get; set; }
		public bool IsParent { get; set; }
		public bool ReadOnly { get; set; }

		public IUIAdapter Owner => owner;

		public ControlBinder(string name, string controlGroup, T value, int displayOrder, ControlType controlType, object concerningObject, bool isParent, PropertyInfo pInfo, IUIAdapter owner)
		{
			this.owner = owner;
			Name = name;
			ControlGroup = controlGroup;
			this.value = value;
			DisplayOrder = displayOrder;
			ControlType = controlType;
			ConcerningObject = concerningObject;
			PropertyInfo = pInfo;

			ShowControl = true;
			IsParent = isParent;
		}
		/// <summary>
		/// Does nothing until something sets NeedsUpdate, so repeated calls write the property at
		/// most once per edit.
		/// </summary>
		public virtual void UpdateValue()
		{
			if (NeedsUpdate)
			{
				PropertyInfo.SetValue(ConcerningObject, value, null);
				NeedsUpdate = false;
			}
		}
		public virtual void CopyValue(IControlBinder binder)
		{
			if (binder is ControlBinder<T> b)
			{
				this.value = b.value;
				NeedsUpdate = true;
			}
		}
	}
}
