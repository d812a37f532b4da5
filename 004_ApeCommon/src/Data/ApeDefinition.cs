/*
 * Ties an ElementBase to a Rhino instance definition index, its edit permissions and a metadata
 * table. Its Index is not stored but looked up in ApeDefinitionTable on each read, and that index
 * is how ApeObjectTable finds the ApeDocObject instances placed from this definition. Replacing
 * ElementBase through its setter refreshes the adapters of all those instances. Equality and
 * hashing go by ElementBase.Id, so two wrappers of the same element compare equal.
 */
using ApeCommon.Adapters;
using ApeCommon.Data.Tables;
using ApeCommon.Elements;
using ApeCommon.MetaData;
using ApeCommon.Permission;
using Rhino.DocObjects;
using System;

namespace ApeCommon.Data
{
	public class ApeDefinition
	{
		#region PRIVATE PROPERTIES & FIELDS
		private ElementBase elementBase;

		#endregion

		#region PUBLIC PROPERTIES & FIELDS
		/// <summary>
		/// Recomputed through ApeDefinitionTable on every read, so it reflects the definition's
		/// current place in that table.
		/// </summary>
		public int Index => ApeDefinitionTable.IndexOf(this);
		public ElementBase ElementBase
		{
			get => elementBase;
			// Internal setter refreshes every placed instance; the constructor writes the field
			// directly, so building a definition triggers no refresh.
			internal set
			{
				elementBase = value;
				UpdateDocObjects();
			}
		}
		public int InstanceDefinitionIndex { get; internal set; }
		public IEditPermissions EditPermissions { get; internal set; }
		public ApeMetaDataTable MetaData { get; set; } = new ApeMetaDataTable();

		#endregion


		#region Constructor

		public ApeDefinition(ElementBase elementBase, int instanceDefinitionIndex)
		{
			this.elementBase = elementBase;
			InstanceDefinitionIndex = instanceDefinitionIndex;
		}

		#endregion Constructor

		#region PUBLIC METHODS

		/// <summary>
		/// Fetched on demand; ApeDocObject.GetUIAdapter calls this only while EditPermissions is
		/// still null.
		/// </summary>
		public void GetPermissions()
		{
			EditPermissions = elementBase.GetEditPermissions();
		}

		public void UpdateDocObjects()
		{
			foreach (ApeDocObject obj in ApeObjectTable.GetFromDefinitionIndex(Index))
			{
				obj.RefreshAdapter();
			}
		}

		/// <summary>
		/// Check the scale of instances and try to warn the user if they have a different unit
		/// </summary>
		/// <remarks>Making this internal due to checker only running when running a command</remarks>
		internal void CheckDocObjectScales()
		{
			foreach (ApeDocObject obj in ApeObjectTable.GetFromDefinitionIndex(Index))
			{
				obj.CheckIfWronglyScaled();
			}
		}

		public InstanceDefinition GetInstanceDefinition()
		{
			// Reads from the active document, so the index must refer to that document's instance
			// definition table.
			return Rhino.RhinoDoc.ActiveDoc.InstanceDefinitions[this.InstanceDefinitionIndex];
		}

		/// <summary>
		/// Any non-ApeDefinition argument yields false; otherwise only the element Ids are
		/// compared.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj is null) return false;

			var other = obj as ApeDefinition;

			if (other != null
				&& this.ElementBase.Id == other.ElementBase.Id)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Matches Equals: definitions with the same Id share a hash, and those with an empty Id
		/// all hash to 0.
		/// </summary>
		public override int GetHashCode()
		{
			if (this is not null
				&& this.ElementBase.Id != Guid.Empty)
			{
				return this.ElementBase.Id.GetHashCode();
			}
			return 0;
		}
		#endregion
	}
}
