/*
 * Binds a list of Breps to a property. All picking, frame moves and updates come unchanged from
 * GeometryPickerBinder.
 */
using ApeCommon;
using Rhino.Geometry;
using System.Collections.Generic;
using System.Reflection;

namespace ApeCommon.Adapters
{
	public class SurfacePickerBinder : GeometryPickerBinder<Brep>
	{
		public SurfacePickerBinder(string name, string controlGroup, List<Brep> value, bool pickMultiple, int displayOrder, bool isGlobal, object concerningObject, bool isParent, PropertyInfo pInfo, IUIAdapter owner) : base(name, controlGroup, value, pickMultiple, displayOrder, isGlobal, concerningObject, isParent, pInfo, owner)
		{
		}
	}
}
