/*
 * Sets one instance property or field of any object, public or non-public, from a JToken converted
 * to that member's declared type. Properties are looked up before fields, and names must match
 * case-sensitively. The serializer follows $type metadata with full assembly names and may call
 * non-public default constructors when building the value.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Reflection;

namespace Soltavex.Ape.CommonUtils
{
    public static class JsonUtilities
    {
        public static bool AssignJtoken(this object obj, string propertyOrFieldName, JToken jToken)
        {
            JsonSerializer serializer = new JsonSerializer
            {
                TypeNameHandling = TypeNameHandling.All,
                ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
                TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Full
            };
    
            // A property found without a setter is left unchanged, yet true is still returned. A
            // true result means the member exists, not that it was assigned.
            if (obj.GetType().GetProperty(propertyOrFieldName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance) is PropertyInfo property)
            {
                if (property.CanWrite)
                {
                    property.SetValue(obj, jToken.ToObject(property.PropertyType, serializer));
                }
                return true;
            }
    
            // Fields are tried only when no property of that name exists on the runtime type.
            if (obj.GetType().GetField(propertyOrFieldName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance) is FieldInfo field)
            {
                field.SetValue(obj, jToken.ToObject(field.FieldType, serializer));
                return true;
            }
            // False means neither a property nor a field of that name exists on the object's
            // runtime type.
            return false;
        }
    }
}
