/*
 * Json.NET binder that writes real type and assembly names. When reading, a registered type mapper
 * whose TypeName equals the stored name supplies a new type name and assembly name before
 * Type.GetType resolves them. The mapper list is fetched from Instances.GetTypeMappers on first
 * use and then cached.
 */
using ApeCommon;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ApeCommon.Elements.SerializationBinders
{
	public class JsonSerializationBinder : ISerializationBinder
	{
		private List<ITypeMapper> mappers { get; set; }

		private List<ITypeMapper> Mappers
		{
			get => mappers ?? (mappers = Instances.GetTypeMappers());
		}


		public void BindToName(Type serializedType, out string assemblyName, out string typeName)
		{
			assemblyName = serializedType?.Assembly.FullName;
			typeName = serializedType?.FullName;
		}

		public Type BindToType(string assemblyName, string typeName)
		{
			var mapper = GetFromTypeName(typeName);

			if (mapper != null)
			{
				assemblyName = mapper.GetNewAssemblyName(assemblyName);
				typeName = mapper.GetNewTypeName();
			}

			return Type.GetType($"{typeName},{assemblyName}");
		}

		ITypeMapper GetFromTypeName(string typeName)
			=> Mappers.Where(x => x.TypeName == typeName).FirstOrDefault();
	}
}
