/*
 * Links one Rhino block instance, held by BlockId, to an ApeDefinition, held by its table index.
 * The UI adapter is built lazily: the element is loaded, permissions fetched, the element verified
 * and the scale checked before an adapter is created for the block. Refreshing pushes the
 * element's state into the adapter and both metadata tables, mirrors metadata onto the block's
 * user text and raises the static AdapterRefresh event. The scale check compares the block's
 * uniform scale with the element-to-model unit factor and raises OnScaleChange only when the
 * result flips. Equality uses BlockId together with DefinitionIndex.
 */
using ApeCommon.Adapters;
using ApeCommon.Data.Tables;
using ApeCommon.Elements;
using Soltavex.Ape.RhinoUtils.Extensions;
using Rhino;
using Rhino.DocObjects;
using System;

namespace ApeCommon.Data
{
	public partial class ApeDocObject
	{
		#region CONSTRUCTORS
		/// <summary>
		/// The definition must already sit in ApeDefinitionTable, because the scale check at the
		/// end resolves Definition through the stored index.
		/// </summary>
		public ApeDocObject(ApeDefinition apeDefinition, InstanceObject block)
		{
			if (DefinitionIndex == -1)
				throw new ArgumentException("ApeDefinition does not exist in table");
			DefinitionIndex = apeDefinition.Index;
			BlockId = block.Id;

			CheckIfWronglyScaled();
		}
		#endregion

		#region PRIVATE METHODS
		/// <summary>
		/// The order matters: the element is loaded before permissions and verification read it,
		/// and the scale flag is current before the adapter is built.
		/// </summary>
		private IUIAdapter GetUIAdapter()
		{
			if (!Definition.ElementBase.Loaded)
				Definition.ElementBase.Load();

			if (Definition.EditPermissions is null)
				Definition.GetPermissions();

			if (!Definition.ElementBase.Verified)
			{
				ApeDefinitionTable.Verify(Definition);
			}

			CheckIfWronglyScaled();

			IUIAdapter adapter = CreateNewAdapter(Definition.ElementBase, BlockId);

			// Sliders start expanded and every other binder collapsed.
			foreach (IControlBinder binder in adapter.ControlBinders)
				binder.Expanded = binder.ControlType == Adapters.ControlType.Slider;

			return adapter;
		}

		/// <summary>
		/// Both the instance's and the definition's metadata are rebuilt from the element, then
		/// only the instance's copy is written to the block.
		/// </summary>
		public void UpdateMetadata()
		{
			this.MetaData.Update(Definition.ElementBase);
			Definition.MetaData.Update(Definition.ElementBase);
			this.MetaData.MirrorToUserText(this.GetBlock());
		}

		/// <summary>
		/// Example: an element in millimeters in a meters model gives UnitScale 0.001, so a block
		/// scaled by 0.001 is correct and one scaled by 1 is flagged. The two values are compared
		/// exactly.
		/// </summary>
		internal void CheckIfWronglyScaled()
		{
			if(Definition.ElementBase.ElementUnitSystem != UnitSystem.None)
			{
				var rhinoUnitToMillimetersConversionFactor = RhinoMath.UnitScale(Definition.ElementBase.ElementUnitSystem, Instances.Doc.ModelUnitSystem);
				// Null when the block cannot be found, in which case WronglyScaled keeps its
				// previous value.
				var matchInstanceUniformScaleFactor = GetBlock()?.InstanceXform.GetUniformScaleFactor(Instances.Doc.ModelAbsoluteTolerance);
				if (matchInstanceUniformScaleFactor is not null)
				{
					var scaleIsWrong = rhinoUnitToMillimetersConversionFactor != (double)matchInstanceUniformScaleFactor;
					// The event fires only on a change; since the flag starts false, a new object
					// that is already wrongly scaled raises it from the constructor.
					if (WronglyScaled != scaleIsWrong)
						OnScaleChange?.Invoke(this, new ApeDocObjectScaleChangeEventArgs(this.DefinitionIndex, this.BlockId, scaleIsWrong));
					WronglyScaled = scaleIsWrong;
				}
			}
			else
			{
				// Elements without a unit system are never flagged, and no event is raised.
				WronglyScaled = false;
			}
		}

		static private IUIAdapter CreateNewAdapter(ElementBase elementBase, Guid blockID)
		{
			return elementBase.CreateAdapter(Instances.Doc, blockID);
		}
		/// <summary>
		/// Reading UIAdapter here builds the adapter if none exists, so a refresh always leaves the
		/// object loaded.
		/// </summary>
		public void RefreshAdapter()
		{
			InstanceObject obj = Instances.Doc.Objects.Find(BlockId) as InstanceObject;
			if (UIAdapter is IRhinoUIAdapter adapter)
				adapter.RefreshAdapter(Definition.ElementBase, obj);

			this.MetaData.Update(Definition.ElementBase);
			Definition.MetaData.Update(Definition.ElementBase);
			this.MetaData.MirrorToUserText(obj);
			ApeDocObjectAdapterRefreshEventArgs e = new ApeDocObjectAdapterRefreshEventArgs()
			{
				DocObject = this
			};
			OnAdapterRefresh(e);
		}

		private void OnAdapterRefresh(ApeDocObjectAdapterRefreshEventArgs e)
		{
			AdapterRefresh?.Invoke(this, e);
		}

		/// <summary>
		/// Builds an independent adapter over a copy of the element on the same block; non-Rhino
		/// adapters give null.
		/// </summary>
		internal static IUIAdapter GetAdapterCopy(IUIAdapter uIAdapter)
		{
			if (uIAdapter is IRhinoUIAdapter rhinoUIAdapter)
			{
				var copyElementBase = (uIAdapter.WrappedObject as ElementBase).Copy();
				InstanceObject rhinoObject = rhinoUIAdapter.ReferencedObject;
				IUIAdapter copyAdapter = CreateNewAdapter(copyElementBase, rhinoObject.Id);
				// Binders are paired by position, so this only makes sense when both lists have
				// the same order; when the counts differ, binder state is skipped but the pause
				// and pending flags are still copied.
				if (uIAdapter.ControlBinders.Count == copyAdapter.ControlBinders.Count)
				{
					for (int i = 0; i < uIAdapter.ControlBinders.Count; i++)
					{
						copyAdapter.ControlBinders[i].Expanded = uIAdapter.ControlBinders[i].Expanded;
						copyAdapter.ControlBinders[i].NeedsUpdate = uIAdapter.ControlBinders[i].NeedsUpdate;
						if (copyAdapter.ControlBinders[i].NeedsUpdate)
						{
							copyAdapter.ControlBinders[i].CopyValue(uIAdapter.ControlBinders[i]);
						}
					}
				}
				copyAdapter.PauseUpdate = uIAdapter.PauseUpdate;
				copyAdapter.PendingUpdate = uIAdapter.PendingUpdate;
				return copyAdapter;
			}
			return null;
		}

		/// <summary>
		/// Copies only expansion and update flags, not binder values, unlike GetAdapterCopy.
		/// </summary>
		internal void MatchState(IUIAdapter reference)
		{
			if (UIAdapter.ControlBinders.Count == reference.ControlBinders.Count)
			{
				for (int i = 0; i < UIAdapter.ControlBinders.Count; i++)
				{
					UIAdapter.ControlBinders[i].Expanded = reference.ControlBinders[i].Expanded;
					UIAdapter.ControlBinders[i].NeedsUpdate = reference.ControlBinders[i].NeedsUpdate;
				}
			}
			UIAdapter.PauseUpdate = reference.PauseUpdate;
			UIAdapter.PendingUpdate = reference.PendingUpdate;
		}

		/// <summary>
		/// Null when the id is not found or the object is not a block instance.
		/// </summary>
		public InstanceObject GetBlock()
		{
			return Instances.Doc.Objects.FindId(BlockId) as InstanceObject;
		}
		#endregion PRIVATE METHODS

		#region Equality
		private bool Equals(ApeDocObject apeDocObject)
		{
			return apeDocObject is not null
				&& BlockId == apeDocObject.BlockId
				&& DefinitionIndex == apeDocObject.DefinitionIndex;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as ApeDocObject);
		}
		public override int GetHashCode()
		{
			if (this is not null)
			{
				return HashCode.Combine(BlockId, DefinitionIndex);
			}
			return 0;
		}
		#endregion Equality
	}
}
