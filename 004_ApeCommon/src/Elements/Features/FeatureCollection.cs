/*
 * Holds a parent element's features in a list and stamps each added feature with that parent. The
 * mutating members are internal, and the ICollection methods are explicit implementations that
 * route to them, so outside code can change the collection only through the interface. Only the
 * list is serialized. After deserialization the parent stays null until SetParent is called, which
 * also restamps every feature.
 */
using Soltavex.Ape.CommonUtils;
using Rhino.Geometry;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace ApeCommon.Elements.Features
{
    [Serializable]
    public class FeatureCollection : ICollection<ApeFeature>, 
        IEnumerable<ApeFeature>, ISerializable
    {
        List<ApeFeature> apeFeatures = new List<ApeFeature>();

        public FeatureCollection()
        {
        }

        public FeatureCollection(ElementBase elementBase)
        {
            parent = elementBase;
        }

        protected FeatureCollection(SerializationInfo info, StreamingContext context)
        {
            SerializationInfoEnumerator enumerator = info.GetEnumerator();
            while(enumerator.MoveNext())
            {
                SerializationEntry current = enumerator.Current;
                if(current.Name == nameof(apeFeatures))
                {
                    apeFeatures = General.GetValue<List<ApeFeature>>(info, current.Name);
                }
            }
        }

        /// <summary>
        /// Not serialized; it is set by the constructor or by SetParent.
        /// </summary>
        internal ElementBase parent { get; set; }

        public int Count => apeFeatures.Count;

        public bool IsReadOnly => false;

        public ApeFeature this[int index] => apeFeatures[index];

        /// <summary>
        /// Every add passes through here, including ICollection.Add, so each stored feature points
        /// at the current parent.
        /// </summary>
        internal void Add(ApeFeature item)
        {
            item.FeatureParent = parent;
            apeFeatures.Add(item);
        }

        internal void SetParent(ElementBase elementBase)
        {
            parent = elementBase;

            foreach(ApeFeature feature in apeFeatures)
            {
                feature.FeatureParent = parent;
            }
        }

        /// <summary>
        /// Clearing or removing leaves FeatureParent unchanged on the features that were taken out.
        /// </summary>
        internal void Clear() => apeFeatures.Clear();

        public bool Contains(ApeFeature item) => apeFeatures.Contains(item);

        /// <summary>
        /// Copies in list order. With an array of length 5, arrayIndex 3 and three features, only
        /// two slots remain, so it throws ArgumentException.
        /// </summary>
        public void CopyTo(ApeFeature[] array, int arrayIndex)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }
            if (arrayIndex < 0)
            {
                throw new ArgumentOutOfRangeException("arrayIndex");
            }
            if (array.Length - arrayIndex < Count)
            {
                throw new ArgumentException("Not enough elements after arrayIndex in the destination array.");
            }
            for (int i = 0; i < Count; i++)
            {
                array[i + arrayIndex] = apeFeatures[i];
            }
        }

        public IEnumerator<ApeFeature> GetEnumerator() => apeFeatures.GetEnumerator();

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(nameof(apeFeatures), apeFeatures);
        }

        internal bool Remove(ApeFeature item) => apeFeatures.Remove(item);

        IEnumerator IEnumerable.GetEnumerator() => apeFeatures.GetEnumerator();

        void ICollection<ApeFeature>.Add(ApeFeature item) => Add(item);

        void ICollection<ApeFeature>.Clear() => Clear();

        bool ICollection<ApeFeature>.Remove(ApeFeature item) => Remove(item);

    }
}
