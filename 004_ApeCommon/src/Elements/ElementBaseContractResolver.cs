/*
 * Makes Json.NET serialize any type that implements ISerializable through GetObjectData and its
 * serialization constructor, instead of through its public properties.
 */
using Newtonsoft.Json.Serialization;
using System;
using System.Runtime.Serialization;

namespace ApeCommon.Elements
{
	internal class ElementBaseContractResolver : DefaultContractResolver
	{
		protected override Newtonsoft.Json.Serialization.JsonContract CreateContract(Type objectType)
		{
			if (typeof(ISerializable).IsAssignableFrom(objectType))
			{
				return CreateISerializableContract(objectType);
			}
			return base.CreateContract(objectType);
		}
	}
}
