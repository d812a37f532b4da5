/*
 * Helpers for Grasshopper components. They convert data trees to nested lists and back, and
 * round-trip objects through BinaryFormatter byte arrays. Another helper tests a type's base-class
 * chain against an open generic type. The last one pulls the first valid item from a component
 * input.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;

namespace Soltavex.Ape.Core.Elements.Hopper.Helpers
{
    public static class Utilities
    {
        /// <summary>
        /// Branches are taken in the structure's index order, and their GH_Path values are dropped.
        /// Each inner list is the branch list itself, not a copy made here.
        /// </summary>
        public static List<List<T>> GetListFromStructure<T>(GH_Structure<T> gH_Structure) where T : IGH_Goo
        {
            var list = new List<List<T>>();

            for (var i = 0; i < gH_Structure.Branches.Count; i++)
            {
                list.Add(gH_Structure.Branches[i]);
            }

            return list;
        }

        /// <summary>
        /// Outer index i becomes path {i} and inner index j becomes the item index. Example:
        /// [[a,b],[c]] gives {0}: a,b and {1}: c.
        /// </summary>
        public static GH_Structure<T> GetStructureFromList<T>(List<List<T>> list) where T : IGH_Goo
        {
            var gH_Structure = new GH_Structure<T>();

            for (var i = 0; i < list.Count; i++)
            {
                var sublist = list[i];
                for (var j = 0; j < sublist.Count; j++)
                {
                    var item = sublist[j];
                    gH_Structure.Insert(item, new GH_Path(i), j);
                }
            }

            return gH_Structure;
        }

        // Convert an object to a byte array
        public static byte[] ConvertToBytes<T>(T t)
        {
            // A null object gives null, not an empty array.
            if (t is null)
                return null;

            byte[] bytes = null;

            BinaryFormatter bf = new BinaryFormatter();
            using (var ms = new System.IO.MemoryStream())
            {
                bf.Serialize(ms, t);
                bytes = ms.ToArray();
            }

            return bytes;
        }

        // Convert a byte array to an Object
        public static T CreateFromBytes<T>(byte[] bytes)
        {
            if (bytes is null || bytes.Length == 0) return default(T);

            T t = default(T);
            using (var memStream = new System.IO.MemoryStream())
            {
                BinaryFormatter bf = new BinaryFormatter();
                memStream.Write(bytes, 0, bytes.Length);
                memStream.Seek(0L, System.IO.SeekOrigin.Begin);
                // If the deserialized object is not a T, the method returns default(T) instead of
                // throwing a cast error.
                if (bf.Deserialize(memStream) is T _t)
                    t = _t;
            }

            return t;
        }

        /// <summary>
        /// Only base classes are checked, not interfaces. Each generic type is reduced to its
        /// definition first. Example: generic List&lt;&gt;, toCheck List&lt;int&gt;, which becomes
        /// List&lt;&gt;, gives true.
        /// </summary>
        public static bool IsSubclassOfRawGeneric(this Type generic, Type toCheck)
        {
            while (toCheck is not null && toCheck != typeof(object))
            {
                var cur = toCheck.IsGenericType ? toCheck.GetGenericTypeDefinition() : toCheck;
                if (generic == cur)
                {
                    return true;
                }
                toCheck = toCheck.BaseType;
            }
            return false;
        }

        /// <summary>
        /// Flattens the input tree and returns its first item whose IsValid is true. A null
        /// accessor, a failed read, no valid items or any exception all give false with value left
        /// at default.
        /// </summary>
        public static bool TryGetSingleValueFromInput<T>(this IGH_DataAccess da, int index, out T value) where T : IGH_Goo
        {
            value = default(T);

            if (da is null)
                return false;

            try
            {
                if (!da.GetDataTree<T>(index, out GH_Structure<T> structure))
                    return false;

                var validData = structure.FlattenData().Where(d => d.IsValid);

                if (!validData.Any())
                    return false;

                value = validData.First();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

    }
}
