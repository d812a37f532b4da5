using Rhino.DocObjects;

namespace Soltavex.Ape.RhinoUtils.Extensions
{
    public static class InstanceDefinitionExtension
    {
        /// <summary>
        /// Method returns whether an <see cref="InstanceDefinition"/> has more than one reference.
        /// </summary>
        /// <param name="instanceDefinition">This is the extended <see cref="InstanceDefinition"/> class.</param>
        public static bool HasMoreThanOneReference(this InstanceDefinition instanceDefinition)
        {

            // Asks for references with the argument 1. The definition counts as shared only when
            // more than one reference comes back.
            if (instanceDefinition.GetReferences(1).Length > 1)
            {
                return true;
            }

            return false;
        }

    }
}
