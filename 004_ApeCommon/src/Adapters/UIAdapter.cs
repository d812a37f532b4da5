/*
 * Wraps a model object and keeps the list of control binders that edit it. Update pushes every
 * dirty binder's value into the model, and the events tell listeners about changes and pauses.
 */
using ApeCommon;
using ApeCommon.Adapters;
using Rhino.DocObjects;
using System;
using System.Collections.Generic;

namespace ApeCommon.Adapters
{
	public abstract class UIAdapter<T> : IUIAdapter
	{
		protected T wrappedObject;
		public event EventHandler AdapterChanged;
		public event EventHandler PauseUpdateChanged;

		protected List<IControlBinder> controlBinders;
		/// <summary>
		/// Callers get a read-only wrapper, so binders are added through the protected list.
		/// </summary>
		public IList<IControlBinder> ControlBinders => controlBinders.AsReadOnly();
		public object WrappedObject => wrappedObject;

		private bool pauseUpdate;
		public bool PauseUpdate
		{
			get => pauseUpdate;
			set
			{
				// The event fires on every assignment, even when the value does not change.
				pauseUpdate = value;
				OnPauseUpdateChanged(new EventArgs());
			}
		}

		public bool PendingUpdate { get; set; }

		protected virtual void GetControls()
		{
		}

		protected virtual void OnAdapterChanged(EventArgs e)
		{
			AdapterChanged?.Invoke(this, e);
		}

		protected virtual void OnPauseUpdateChanged(EventArgs e)
		{
			PauseUpdateChanged?.Invoke(this, e);
		}

		public UIAdapter(T t)
		{
			wrappedObject = t;
			controlBinders = new List<IControlBinder>();
            // GetControls runs inside the base constructor, so an override runs before the derived
            // constructor's body and sees only wrappedObject and the empty list.
            GetControls();
        }

        public virtual void Update()
		{
			foreach (IControlBinder binder in ControlBinders)
			{
				if (binder.NeedsUpdate)
					binder.UpdateValue();
			}
		}

		public virtual object CopyWrappedObject()
		{
            return null;
        }

		public virtual bool NeedsRegeneration()
		{
			return false;
		}
    }
}
