using ApeCommon.Data.Tables;
using ApeCommon.Elements;
using ApeCommon.Elements.SerializationBinders;
using GH_IO.Serialization;
using Grasshopper.Kernel;
using Soltavex.Ape.CommonUtils;
using Rhino.DocObjects;
using System.Collections.Generic;

namespace ApeCommon.Grasshopper.Goo
{
    /// <summary>
    /// The members of ApeGeometricGoo that its other part and its subclasses call: the copy
    /// constructor, the block and archive readers and the reaction to a modified definition.
    /// </summary>
    public abstract partial class ApeGeometricGoo<T>
    {
        /// <summary>
        /// Shares the other goo's element, as the element constructor does, and copies its block
        /// id, plane and restriction.
        /// </summary>
        protected ApeGeometricGoo(ApeGeometricGoo<T> other) : base()
        {
            this.m_value = other.m_value;
            this.blockID = other.blockID;
            this.elementPlane = other.elementPlane;
            this.runRestricted = other.runRestricted;
            this.whyNotValid = other.whyNotValid;
            RegisterEvents();
        }

        /// <summary>
        /// Drops the preview built from an element whose definition was modified.
        /// </summary>
        private void OnElementModified(object sender, ApeDefinitionModifyEventArgs e)
        {
            if (m_value != null && (m_value.Id == e.OldElementId || m_value.Id == e.NewElementId))
            {
                ClearCaches();
            }
        }

        public override void ClearCaches()
        {
            PreviewDatas_P3D = new List<IGH_PreviewData>();
        }

        /// <summary>
        /// The element stored in the block's definition, or null when it holds none of type T.
        /// </summary>
        private T GetFromBlock(InstanceObject block)
        {
            return ElementBase.GetFromBlock(block.InstanceDefinition) as T;
        }

        /// <summary>
        /// Reads back the element that Write stores; an entry that is missing or does not
        /// deserialize leaves the value unchanged.
        /// </summary>
        private void TryReadElement(GH_IReader reader)
        {
            if (!reader.ItemExists("Element"))
                return;
            var element = General.CreateFromBytes<T>(reader.GetByteArray("Element"), new ElementBaseSerializationBinder());
            if (element != null)
            {
                m_value = element;
            }
        }
    }
}
