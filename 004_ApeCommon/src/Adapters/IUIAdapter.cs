/*
 * Contract for an object that wraps a model object and exposes its editable properties as control
 * binders, with events for changes and pausing.
 */
using ApeCommon;
using System;
using System.Collections.Generic;

namespace ApeCommon.Adapters
{
	public interface IUIAdapter
	{
		IList<IControlBinder> ControlBinders { get; }
		object WrappedObject { get; }
		bool PauseUpdate { get; set; }
		event EventHandler PauseUpdateChanged;
		bool PendingUpdate { get; set; }
		event EventHandler AdapterChanged;

		bool NeedsRegeneration();

		void Update();

		object CopyWrappedObject();
	}
}
