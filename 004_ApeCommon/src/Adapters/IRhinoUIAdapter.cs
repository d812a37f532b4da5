using ApeCommon;
using ApeCommon.Elements;
using Rhino;
using Rhino.DocObjects;

namespace ApeCommon.Adapters
{
	/// <summary>
	/// This interface is used elsewhere for Rhino specific information and functions. 
	/// Then UIAdapter interface will be used for the generic functionality
	/// </summary>
	public interface IRhinoUIAdapter
	{
		/// <summary>
		/// Rhino block instance that the adapter edits.
		/// </summary>
		InstanceObject ReferencedObject { get; set; }
		UnitSystem UnitSystem { get; set; }
		bool UpdateAllInstances { get; set; }
		void RefreshAdapter(ElementBase elementBase, InstanceObject referenceObject);
		string GetDisplayName();
	}
}
