using System;
using System.Linq;
using System.Runtime.Serialization;

namespace ApeCommon.Elements.SerializationBinders
{
	/// <summary>
	/// Only for type names that contain both the old namespace and a listed name. These are moved
	/// to the ApeCommon assembly, so "Soltavex.Ape.Core.Elements.AccessMode" becomes
	/// "ApeCommon.Elements.AccessMode". Other types resolve by their stored names.
	/// </summary>
	public class ElementBaseSerializationBinder : SerializationBinder
	{
		private const string oldNameSpace = "Soltavex.Ape.Core.Elements";
		private const string newNameSpace = "ApeCommon.Elements";

		private string[] changedTypeNames = new[]
		{
			nameof(AccessMode)
		};
		public override Type BindToType(string assemblyName, string typeName)
		{
			if (isChangedType(typeName))
			{
				// If type is not recognised in the original assembly it defaults to a different one we need to fix that.
				assemblyName = assemblyName.Replace("Soltavex.Ape.Core", "ApeCommon");
				typeName = typeName.Replace(oldNameSpace, newNameSpace);
				typeName = typeName.Replace("Soltavex.Ape.Core", "ApeCommon");
			}
			
			return Type.GetType($"{typeName},{assemblyName}");
		}

		private bool isChangedType(string typeName)
		{
			// The listed names are matched as substrings of the full type name, not exactly.
			string type = changedTypeNames.Where(x => typeName.Contains(x)).FirstOrDefault();
			return (typeName.Contains(oldNameSpace) && type != null);
		}
	}
}
