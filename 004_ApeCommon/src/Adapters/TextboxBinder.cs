/*
 * Writes a text box's string to a property, first turning it into a double when DataType is
 * typeof(double).
 */
using ApeCommon;
using System;
using System.Reflection;

namespace ApeCommon.Adapters
{
	public class TextboxBinder : ControlBinder<string>
	{
		public TextboxBinder(string name, string controlGroup, string value, int displayOrder, object concerningObject, bool isParent, PropertyInfo pInfo, IUIAdapter owner) : base(name, controlGroup, value, displayOrder, ControlType.Textbox, concerningObject, isParent, pInfo, owner)
		{
		}

		public Type DataType { get; set; }

		public override void UpdateValue()
		{
			if (NeedsUpdate)
			{
				// When DataType is null or any type other than double, the raw string is written
				// unchanged. The double conversion uses the current culture's number format.
				object valueToSet = value;

				if (DataType != null)
				{
					try
					{
						if (DataType == typeof(double))
							valueToSet = Convert.ToDouble(valueToSet);
					}
					catch
					{
						// On failed conversion, the default value of DataType is used,
						// so a bad double entry becomes 0.
						valueToSet = Activator.CreateInstance(DataType);
					}

				}
				PropertyInfo.SetValue(ConcerningObject, valueToSet, null);
				NeedsUpdate = false;
			}
		}
	}
}
