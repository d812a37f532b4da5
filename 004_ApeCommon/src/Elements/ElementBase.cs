/*
 * Defines the abstract base for elements that live in a Rhino document as block (instance)
 * definitions. Each element carries an ID, a name, a placement plane, a unit system, an access
 * mode and a feature collection. An element is stored by serializing itself to JSON, encoding that
 * as UTF-8 bytes and putting the bytes in the definition's UserDictionary under a fixed key;
 * GetFromBlock reads them back and tries the older binary format before JSON.
 * CreateInstanceDefinition asks the subclass for block geometry, adds the definition, attaches the
 * serialized element and registers it in ApeDefinitionTable. AddToDocument reuses a definition
 * found through a caller-supplied index lookup, or creates one, and then places an instance of it.
 */
using ApeCommon.Adapters;
using ApeCommon.Data;
using ApeCommon.Data.Tables;
using ApeCommon.Elements.Features;
using ApeCommon.Elements.SerializationBinders;
using ApeCommon.MetaData;
using Newtonsoft.Json;
using Soltavex.Ape.CommonUtils;
using Soltavex.Ape.RhinoUtils.Extensions;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Runtime;
using Serilog;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using ApeCommon.Permission;

namespace ApeCommon.Elements;

[Serializable]
public abstract class ElementBase : ISerializable
{
	/// <summary>
	/// The key used to store this elements ID in an instance definition.
	/// </summary>
	protected const string SerializationKey = "ElementBase";

	private string name;

	/// <summary>
	/// Backing field for AccessMode; the parameterless constructor sets it to Purchased, and
	/// deserialization restores it from the lowercase "accessMode" entry.
	/// </summary>
	protected AccessMode accessMode;

	/// <summary>
	/// Static events shared by every element instance; the protected On... methods raise them with
	/// the element as sender.
	/// </summary>
	public static EventHandler<AccessModeChangedEvent> AccessModeChanged;
	public static EventHandler<ExpiryDateChangedEvent> ExpiryDateChanged;

	/// <summary>
	/// Name last used for the block definition. CreateInstanceDefinition and ReplaceDefinition
	/// prefer it over GetBlockNameRoot, so once it is set the element keeps producing definitions
	/// under the same root name.
	/// </summary>
	protected string BlockNameRoot { get; set; }

	public Guid Id { get; protected set; }

	public string Name
	{
		get => name;
		// Goes through the virtual SetName, so subclass overrides also run when the deserializing
		// constructor assigns Name.
		set => SetName(value);
	}

	public Plane BaseBlockPlane { get; set; }
	public UnitSystem ElementUnitSystem { get; set; }
	public AccessMode AccessMode => accessMode;
	
	
	/// <summary>
	/// A datetime indicating the date free access will expire.
	/// default/min indicates free access should never expire.
	/// whereas a max datetime is indicating there should never be access and therefore shouldn't be used.
	/// </summary>
	public DateTime FreeAccessExpiry { get; protected set; }

	public virtual bool Loaded { get; protected set; }

	public bool Verified { get; protected set; }

	public virtual bool HasErrors
	{
		get;
		protected set;
	} = false;

	public virtual bool IsValid { get; protected set; } = true;

	public bool ComputePending { get; protected set; } = true;

	public bool ShouldWrite { get; protected set; } = true;
	
	public FeatureCollection Features { get; protected set; } = new FeatureCollection();
	
	public abstract IEditPermissions GetEditPermissions();

	/// <summary>
	/// Maps an element ID to an index in the document's instance definition table; a negative
	/// result means no definition was found.
	/// </summary>
	public delegate int GetInstanceDefinitionIndex(Guid elementBaseID);

	public ElementBase()
	{
		Id = Guid.NewGuid();
		accessMode = AccessMode.Purchased;
		// The collection needs a back-reference to its owning element; the deserializing
		// constructor repeats this after it replaces Features.
		Features.SetParent(this);
	}

	public ElementBase Parent { get; set; }

	/// <summary>
	/// Reads only the entries present in the stream, so data written before a key existed still
	/// loads and leaves that property at its default; unrecognised entries are ignored.
	/// </summary>
	public ElementBase(SerializationInfo info, StreamingContext context)
	{
		SerializationInfoEnumerator enumerator = info.GetEnumerator();

		while (enumerator.MoveNext())
		{
			SerializationEntry current = enumerator.Current;
			switch (current.Name)
			{
				case "Id":
					Id = (Guid)info.GetValue("Id", typeof(Guid));
					break;
				case "Name":
					Name = info.GetString(current.Name);
					break;
				case "BlockNameRoot":
					BlockNameRoot = info.GetString("BlockNameRoot");
					break;
				case "BaseBlockPlane":
					BaseBlockPlane = (Plane)info.GetValue("BaseBlockPlane", typeof(Plane));
					break;
				case "ElementUnitSystem":
					ElementUnitSystem = (UnitSystem)info.GetValue("ElementUnitSystem", typeof(UnitSystem));
					break;
				case "accessMode":
					accessMode = (AccessMode)info.GetValue("accessMode", typeof(AccessMode));
					break;
				case "FreeAccessExpiry":
					FreeAccessExpiry = info.GetDateTime("FreeAccessExpiry");
					break;
				case "Features":
					Features = info.GetValue<FeatureCollection>(current.Name);
					Features.SetParent(this);
					break;
			}
		}

		// An element restored without an Id entry, or with an empty one, gets a fresh ID so it is
		// not keyed by Guid.Empty.
		if (Id == Guid.Empty)
		{
			Id = Guid.NewGuid();
		}
	}

	public virtual void SyncMetaData(ApeMetaDataTable metadataTable) { }

	public virtual bool MakeAccessFree(ISoltavexPlugin soltavexPlugin)
	{
		return false;
	}
	
	public virtual bool SetExpiryDate(ISoltavexPlugin soltavexPlugin, DateTime dateTime)
	{
		return false;
	}

	public void AddInformationToInstanceDefinition(InstanceDefinition instanceDefinition)
	{
		// Stores the JSON bytes from ConvertToBytes2 under SerializationKey, which is the entry
		// GetFromBlock reads back.
		instanceDefinition.UserDictionary.Set(SerializationKey, ConvertToBytes2(this));
	}
	
	public virtual ElementBase Copy()
	{
		// Deep copy through a JSON round trip. Full type names keep the concrete subclass, and the
		// copy keeps the same Id; use CopyWithNewID when the copy must be distinct.
		return CreateFromBytes2(ConvertToBytes2(this));
	}

	public virtual ElementBase CopyWithNewID()
	{
		var newElement = Copy();
		newElement.Id = Guid.NewGuid();
		return newElement;
	}

	public virtual void Verify(IElementVerifier verifier)
	{
		Verified = verifier.Verify(this);
	}

	protected virtual void SetName(string name)
	{
		this.name = name;
	}

	public InstanceDefinition GetExistingInstanceDefinition(RhinoDoc doc, GetInstanceDefinitionIndex getInstanceDefinitionIndex)
	{
		// A negative index means the lookup found nothing, and null is returned so that
		// AddToDocument falls back to creating a definition.
		var instanceDefIndex = getInstanceDefinitionIndex(Id);

		if (instanceDefIndex < 0)
		{
			return null;
		}

		return doc.InstanceDefinitions[instanceDefIndex];
	}

	public InstanceDefinition CreateInstanceDefinition(RhinoDoc doc, string blockName = null)
	{
		// The name is resolved in this order: an explicit blockName, then the stored
		// BlockNameRoot, then GetBlockNameRoot. The chosen root is remembered even when the
		// document already uses it, in which case only the new definition gets a generated unused
		// name. For example, if "Bracket" already exists, BlockNameRoot stays "Bracket".
		var definitionName = blockName;

		if (string.IsNullOrWhiteSpace(definitionName))
		{
			definitionName = BlockNameRoot ?? GetBlockNameRoot();
		}

		this.BlockNameRoot = string.Copy(definitionName);

		var instanceDefinition = doc.InstanceDefinitions.Find(definitionName);

		if (instanceDefinition is not null)
		{
			definitionName = doc.InstanceDefinitions.GetUnusedInstanceDefinitionName(definitionName);
		}

		var instanceReferenceGeometry = new List<InstanceReferenceGeometry>();

		GetGeometryForBlock(doc, out var geometry, out var attributes);

		// Returns null before anything is added to the document when the subclass supplies no
		// geometry.
		if (geometry.Count == 0 && instanceReferenceGeometry.Count == 0)
		{
			return null;
		}

		geometry.AddRange(instanceReferenceGeometry);

		attributes.AddRange(instanceReferenceGeometry.Select(_ => new ObjectAttributes()));

		var blockIndex =
			doc.InstanceDefinitions.Add(definitionName, "Ape object", Plane.WorldXY.Origin, geometry, attributes);

		// A value of -1 means the definition was not added; nothing is attached or registered in
		// that case.
		if (blockIndex == -1)
			return null;
		
		var blockDef = doc.InstanceDefinitions[blockIndex];

		// The element data is attached only once the definition exists, and the ApeDefinitionTable
		// entry pairs this element with the new definition index.
		AddInformationToInstanceDefinition(blockDef);
		
		ApeDefinitionTable.Add(new ApeDefinition(this, blockIndex));
		
		return blockDef;
	}

	public InstanceDefinition CreateInstanceDefinition(RhinoDoc doc, string blockName = null, bool refreshID = false)
	{
		// Gives the element a new Id before building the definition, so the new definition does
		// not share its identity with an existing one.
		if (refreshID)
		{
			Id = Guid.NewGuid();
		}
		
		return CreateInstanceDefinition(doc, blockName);
	}

	/// <summary>
	/// Returns Guid.Empty when no definition could be found or created; otherwise it returns the ID
	/// of the placed instance. With no lookup delegate, a new definition is always attempted.
	/// </summary>
	public Guid AddToDocument(RhinoDoc doc, Transform transform, ObjectAttributes objectAttributes,
		GetInstanceDefinitionIndex getInstanceDefinitionIndex, string blockName = null)
	{
		InstanceDefinition instanceDefinition = null;

		if (getInstanceDefinitionIndex is not null)
		{
			instanceDefinition = GetExistingInstanceDefinition(doc, getInstanceDefinitionIndex);
		}

		if (instanceDefinition is null)
		{
			instanceDefinition = CreateInstanceDefinition(doc, blockName);
		}

		if (instanceDefinition is null)
			return Guid.Empty;

		var instanceObj = doc.Objects.AddInstanceObject(instanceDefinition.Index, transform, objectAttributes);
		
		return instanceObj;
	}

	public Guid AddToDocument(RhinoDoc doc, Transform transform, ObjectAttributes objectAttributes, string blockName = null)
	{
		return AddToDocument(doc, transform, objectAttributes, null, blockName);
	}

	/// <summary>
	/// Subclasses override this and call base so these keys are written alongside their own; the
	/// key strings must match the case labels in the deserializing constructor.
	/// </summary>
	protected virtual void GetObjectData(SerializationInfo info, StreamingContext context)
	{
		info.AddValue("Name", Name);
		info.AddValue("Id", Id);
		info.AddValue("BlockNameRoot", BlockNameRoot);
		info.AddValue("BaseBlockPlane", BaseBlockPlane);
		info.AddValue("ElementUnitSystem", ElementUnitSystem);
		info.AddValue("accessMode", accessMode);
		info.AddValue("FreeAccessExpiry", FreeAccessExpiry);
		info.AddValue("Features", Features);
	}

	public void WriteToFile(string path)
	{
		var bytes = ConvertToBytes2(this);
		File.WriteAllBytes(path, bytes);
	}

	public void WriteJson(string path)
	{
		var json = ToJson_NewtonSoft();

		File.WriteAllText(path, json);
	}

	public virtual void Load()
	{

	}

	/// <summary>
	/// Flags the element for recomputation; the feature itself decides how it enters the
	/// collection.
	/// </summary>
	public virtual void AddFeature(IApeFeature apeFeature)
	{
		apeFeature.AddToCollection(Features);
		ComputePending = true;
	}

	public virtual void RemoveFeature(IApeFeature apeFeature)
	{
		apeFeature.RemoveFromCollection(Features);
		ComputePending = true;
	}

	public virtual void TransformGlobalInputs(Transform transform)
	{
		
	}

	public abstract string GetBlockNameRoot();

	public abstract void GetGeometryForBlock(RhinoDoc doc, out List<GeometryBase> geometryBases,
		out List<ObjectAttributes> attributes);

	public abstract bool HasGlobalInputs();

	public abstract List<GeometryBase> GetCurrentGeometry();

	public abstract List<GeometryBase> GetRawGeometry();

	public abstract IUIAdapter CreateAdapter(RhinoDoc doc, Guid blockID);
	
	protected virtual void OnAccessModeChanged(AccessModeChangedEvent e)
		=> AccessModeChanged?.Invoke(this, e);
	
	protected virtual void OnFreeExpiryDataChanged(ExpiryDateChangedEvent e)
		=> ExpiryDateChanged?.Invoke(this, e);

	#region Static methods

	[Obsolete]
	public static byte[] ConvertToBytes(ElementBase elementBase)
	{
		if (elementBase == null)
		{
			return null;
		}

		byte[] bytes = null;

		// Legacy binary form. CreateFromBytes reads it, and GetFromBlock still tries that reader
		// first for older blocks.
		var bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
		using (var ms = new MemoryStream())
		{
			bf.Serialize(ms, elementBase);
			bytes = ms.ToArray();
		}

		return bytes;
	}

	public static byte[] ConvertToBytes2(ElementBase elementBase)
	{
		if (elementBase == null)
		{
			return null;
		}

		// Current storage format: indented JSON with full type names, encoded as UTF-8; a null
		// element gives null bytes.
		var json = elementBase.ToJson_NewtonSoft();
		return Encoding.UTF8.GetBytes(json);
	}

	[Obsolete]
	public static ElementBase CreateFromBytes(byte[] bytes)
	{
		if (bytes == null || bytes.Length == 0)
		{
			return null;
		}

		ElementBase element = null;

		using (var ms = new System.IO.MemoryStream())
		{
			var bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
			// The binder remaps changed type names, such as AccessMode, from the old namespace and
			// assembly before the type is resolved.
			bf.Binder = new ElementBaseSerializationBinder();
			ms.Write(bytes, 0, bytes.Length);
			ms.Seek(0, System.IO.SeekOrigin.Begin);

			var obj = bf.Deserialize(ms);
			// A stream that does not hold an ElementBase yields null rather than an exception.
			if (obj is ElementBase elementBase)
			{
				element = elementBase;
			}
		}

		return element;
	}

	public static ElementBase CreateFromBytes2(byte[] bytes)
	{
		if (bytes == null || bytes.Length == 0)
		{
			return null;
		}

		var jsonString = Encoding.UTF8.GetString(bytes);

		return jsonString == null ? null : FromJson_NewtonSoft(jsonString);
	}

	public string ToJson_NewtonSoft()
	{
		// TypeNameHandling.All records each object's concrete type, which lets FromJson_NewtonSoft
		// rebuild the right subclass from an ElementBase-typed call. Reference loops are skipped
		// rather than throwing, and null values are omitted.
		return JsonConvert.SerializeObject(this,
			new JsonSerializerSettings()
			{
				Formatting = Newtonsoft.Json.Formatting.Indented,
				NullValueHandling = NullValueHandling.Ignore,
				TypeNameHandling = TypeNameHandling.All,
				ReferenceLoopHandling = ReferenceLoopHandling.Ignore
			});
	}

	public static ElementBase FromJson_NewtonSoft(string json)
	{
		// The binder lets registered type mappers redirect type names stored in older JSON to
		// current types.
		return JsonConvert.DeserializeObject<ElementBase>(json,
			new JsonSerializerSettings()
			{
				Formatting = Newtonsoft.Json.Formatting.Indented,
				TypeNameHandling = TypeNameHandling.All,
				NullValueHandling = NullValueHandling.Ignore,
				ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
				SerializationBinder = new JsonSerializationBinder()
			});
	}


	[Obsolete]
	internal static ElementBase ReadFromFile(string path)
	{
		if (File.Exists(path))
		{
			return CreateFromBytes(File.ReadAllBytes(path));
		}

		return null;
	}

	/// <summary>
	/// Retrieve an element based on the serialised content in an instance definition.
	/// </summary>
	/// <param name="instanceDefinition"></param>
	/// <returns></returns>
	public static ElementBase GetFromBlock(InstanceDefinition instanceDefinition)
	{
		// Tries the legacy binary reader first and falls back to the JSON reader if that throws.
		// Any exception is logged with the definition name and results in null.
		try
		{
			var bytes = instanceDefinition.UserDictionary.GetBytes(SerializationKey);
			ElementBase element = null;
			try
			{
				element = CreateFromBytes(bytes);
			}
			catch
			{
				try
				{
					element = CreateFromBytes2(bytes);
				}
				catch
				{
					throw;
				}
			}

			return element;
		}
		catch (Exception e)
		{
			Log.Error(e, "Get Element from block: " + instanceDefinition?.Name + " " + e.Message);
			return null;
		}
	}

	public static void UpdateBlockDefinition(RhinoDoc doc, InstanceDefinition instanceDefinition,
		ElementBase elementBase)
	{
		// Replaces the geometry of the existing definition under the same index, then rewrites the
		// stored element data to match.
		elementBase.GetGeometryForBlock(doc, out var rawGeometry, out var attributes);
		doc.InstanceDefinitions.ModifyGeometry(instanceDefinition.Index, rawGeometry, attributes);
		elementBase.AddInformationToInstanceDefinition(instanceDefinition);
	}

	/// <summary>
	/// Creates a new definition from elementBase and places an instance with the old block's
	/// transform and copied attributes. It carries the old definition's metadata across, deletes
	/// the old block and returns the new instance ID, or Guid.Empty if no definition was created.
	/// </summary>
	public static Guid ReplaceDefinition(RhinoDoc doc, InstanceObject block, ElementBase elementBase, bool keepID)
	{
		// Add the instance definition with the same name as the original instance definition
		var instanceName = elementBase.BlockNameRoot ?? elementBase.GetBlockNameRoot();

		if (!keepID)
		{
			elementBase.Id = Guid.NewGuid();
		}

		var newDefinition = elementBase.CreateInstanceDefinition(doc, instanceName);

		if (newDefinition is not null)
		{
			var shared = block.Attributes.Duplicate();
			// Clearing ObjectId lets Rhino assign a new ID instead of reusing the old block's ID.
			shared.ObjectId = Guid.Empty;
			var blockID = doc.Objects.AddInstanceObject(newDefinition.Index, block.InstanceXform, shared);
			// Metadata is read before the old block is deleted, while its definition is still
			// reachable through it.
			var blockMetaData = ApeMetaDataTable.ReadFrom(block.InstanceDefinition);
			doc.Objects.Delete(block.Id, true);
			elementBase.AddInformationToInstanceDefinition(newDefinition);
			blockMetaData?.AddInformationTo(newDefinition);

			return blockID;
		}

		return Guid.Empty;
	}

	// create proposal APE Layer
	public static Layer GetStandardLayer(RhinoDoc doc)
	{
		// Looks up the top-level APEDefinitions layer and creates it when it is absent, falling
		// back to the current layer if creation returns null.
		var layerIndex = doc.Layers.FindByFullPath("APEDefinitions", -1);

		Layer apeLayer;

		if (layerIndex != -1)
		{
			apeLayer = doc.Layers[layerIndex];
		}
		else
		{
			apeLayer = doc.Layers.AddLayerByFullPath("APEDefinitions", Color.Black, true, false) ?? doc.Layers.CurrentLayer;
		}

		return apeLayer;
	}
	
	#endregion

	/// <summary>
	/// Changes this instance's Id in place and returns the same object, whereas CopyWithNewID
	/// changes the Id of a copy.
	/// </summary>
	public ElementBase MakeUnique()
	{
		this.Id = Guid.NewGuid();
		return this;
	}

	public virtual IApeGeometricGoo GetApeGeometryGoo(Plane orientation, bool runRestricted)
	{
		return null;
	}

	#region ISerializable Members
	/// <summary>
	/// Forwards to the protected virtual method so that formatters pick up subclass overrides.
	/// </summary>
	void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
	{
		GetObjectData(info, context);
	}
	#endregion
}
