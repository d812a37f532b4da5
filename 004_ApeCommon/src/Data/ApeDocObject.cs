/*
 * Holds the identity, lazily built adapter, scale flag and metadata of a placed instance, along
 * with static events shared by all instances. The adapter is created on the first read of
 * UIAdapter, and Loaded reports whether that has happened.
 */
using ApeCommon.Adapters;
using ApeCommon.Data.Tables;
using ApeCommon.MetaData;
using Soltavex.Ape.RhinoUtils.Extensions;
using Rhino;
using Rhino.DocObjects;
using System;

namespace ApeCommon.Data
{
	public partial class ApeDocObject
	{
		#region PROPERTIES
		public int DefinitionIndex { get; internal set; }
		public Guid BlockId { get; internal set; }
		public bool Loaded => _uiAdapter != null;
		private IUIAdapter _uiAdapter;
		/// <summary>
		/// The first read builds the adapter, updates metadata and subscribes to
		/// PauseUpdateChanged; later reads return the cached adapter.
		/// </summary>
		public IUIAdapter UIAdapter
		{
			get
			{
				if (_uiAdapter is null)
				{
					_uiAdapter = GetUIAdapter();
					UpdateMetadata();
					_uiAdapter.PauseUpdateChanged += UIAdapter_PauseUpdateChanged;
				}
				return _uiAdapter;
			}
		}
		/// <summary>
		/// Resolved by index on every read, so it depends on the table still holding the definition
		/// at DefinitionIndex.
		/// </summary>
		public ApeDefinition Definition => ApeDefinitionTable.Instance[DefinitionIndex];
		public bool WronglyScaled { get; private set; }
		public ApeMetaDataTable MetaData { get; set; } = new ApeMetaDataTable();
		#endregion

		#region EVENTS
		/// <summary>
		/// Static, so a single subscription receives refreshes from every instance; DocObject
		/// identifies the sender.
		/// </summary>
		public static event EventHandler<ApeDocObjectAdapterRefreshEventArgs> AdapterRefresh;
		public delegate void OnScaleChangeHandler(object sender, ApeDocObjectScaleChangeEventArgs e);
		public static event OnScaleChangeHandler OnScaleChange;
		#endregion

		#region EVENT HANDLERS
		private void UIAdapter_PauseUpdateChanged(object sender, EventArgs e)
		{

		}
		#endregion
	}
}
