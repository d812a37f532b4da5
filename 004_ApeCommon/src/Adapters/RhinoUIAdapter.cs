/*
 * Adds Rhino instance context and a unit system to UIAdapter. A derived class decides, through
 * SetUpdateAllInstances, what value UpdateAllInstances actually keeps.
 */
using ApeCommon;
using ApeCommon.Adapters;
using ApeCommon.Elements;
using Rhino;
using Rhino.DocObjects;

namespace ApeCommon.Adapters
{
	public abstract class RhinoUIAdapter<T> : UIAdapter<T>, IRhinoUIAdapter
	{
		protected bool updateAllInstances;
		protected abstract bool SetUpdateAllInstances(bool value);

		public InstanceObject ReferencedObject { get; set; }
        public UnitSystem UnitSystem { get; set; }

        public virtual bool UpdateAllInstances
		{
			get => updateAllInstances;
			set => updateAllInstances = SetUpdateAllInstances(value);
		}

		protected RhinoUIAdapter(T t) : base(t)
		{
		}

		public abstract void RefreshAdapter(ElementBase elementBase, InstanceObject referenceObject);

		/// <summary>
		/// Returns null when no instance or no definition is referenced.
		/// </summary>
		public string GetDisplayName()
		{
			return ReferencedObject?.InstanceDefinition?.Name;
		}
	}
}
