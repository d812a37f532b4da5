/*
 * Redirects BinaryFormatter type lookups so that stored type names under the namespaces in its two
 * constants resolve to types in the ApeCommon assembly. Each name is tested against two lists of
 * type names, one per namespace. On a match, the assembly name and namespace text are rewritten
 * before Type.GetType loads the type; other names pass through unchanged.
 */
using ApeCommon.MetaData.Implementation;
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace ApeCommon.MetaData.SerializationBinders
{
    public class MetaDataBinder : SerializationBinder
    {


        private const string oldMetadataNamespace = "Soltavex.Ape.Core.Elements.MetaData";
        private const string oldMetadataImplementationNamespace = "Soltavex.Ape.Core.Elements.MetaData.Implementation";

        /// <summary>
        /// Type names for the Implementation namespace; matching is by substring, so generic or
        /// nested names containing these also match.
        /// </summary>
        string[] changedTypes_metadataImplementation = new string[]
        {
            nameof(ApeEditableBooleanMetaData),
            nameof(ApeEditableColorMetaData),
            nameof(ApeEditableDateTimeMetaData),
            nameof(ApeEditableDoubleMetaData),
            nameof(ApeEditableIntegerMetaData),
            nameof(ApeEditableStringMetaData),
        };


        /// <summary>
        /// Generic types are listed by their Name, which carries the arity suffix, e.g.
        /// ApeMetaData`1.
        /// </summary>
        string[] changedTypes_metadata = new string[]
        {
            typeof(ApeCalculatedOutputBase<>).Name,
            typeof(ApeCustomMetaData<>).Name,
            typeof(ApeEditableDataBase<>).Name,
            typeof(ApeEditableInputBase<>).Name,
            typeof(ApeGHEditableMetaDataBase<>).Name,
            typeof(ApeMetaData<>).Name,
            nameof(ApeMetaDataFactory),
            nameof(ApeMetaDataTable),
            nameof(CommentMetaData),
            nameof(MetaDataType),
            nameof(VolumeMetaData),
            nameof(IApeMetaData),
        };


        /// <summary>
        /// The first branch also serves implementation types whose names contain a listed name.
        /// This works because oldMetadataImplementationNamespace begins with oldMetadataNamespace,
        /// and replacing that prefix keeps the .Implementation part. The final Replace in each
        /// branch also rewrites assembly names nested inside generic type arguments. Type.GetType
        /// returns null for a name it cannot resolve.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            if (IsFromMetadata(typeName))
            {
                assemblyName = assemblyName.Replace("Soltavex.Ape.Core", "ApeCommon");
                typeName = typeName.Replace(oldMetadataNamespace, "ApeCommon.MetaData");
                typeName = typeName.Replace("Soltavex.Ape.Core", "ApeCommon");
            }
            else if (IsFromImplementation(typeName))
            {
                assemblyName = assemblyName.Replace("Soltavex.Ape.Core", "ApeCommon");
                typeName = typeName.Replace(oldMetadataImplementationNamespace, "ApeCommon.MetaData.Implementation");
                typeName = typeName.Replace("Soltavex.Ape.Core", "ApeCommon");
            }


            return Type.GetType($"{typeName},{assemblyName}");
        }


        /// <summary>
        /// True only when the name contains oldMetadataNamespace and at least one listed type name.
        /// </summary>
        private bool IsFromMetadata(string typeName)
        {
            string typeChanged = changedTypes_metadata.Where(x => typeName.Contains(x)).FirstOrDefault();
            return typeName.Contains(oldMetadataNamespace) && typeChanged != null;
        }

        private bool IsFromImplementation(string typeName)
        {
            string typeChanged = changedTypes_metadataImplementation.Where(x => typeName.Contains(x)).FirstOrDefault();
            return typeName.Contains(oldMetadataImplementationNamespace) && typeChanged != null;
        }
    }
}
