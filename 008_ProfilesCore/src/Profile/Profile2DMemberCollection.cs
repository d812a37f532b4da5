/*
 * Stores the Profile2DMember objects of one profile, keeping at most one per level of detail. Add
 * rejects a member whose LOD is already present, FindMember looks one up by LOD, and the remaining
 * ICollection members forward to the wrapped list. Count and the enumerators treat a null list as
 * empty.
 */
using ApeCommon.Elements;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Profiles.Core.Profile
{
    [Serializable]
    public class Profile2DMemberCollection : ICollection<Profile2DMember>, ISerializable
    {
        #region Declarations
        private List<Profile2DMember> members = new List<Profile2DMember>();
        #endregion

        #region Ctors
        public Profile2DMemberCollection()
        {
            members = new List<Profile2DMember>();
        }

        public Profile2DMemberCollection(SerializationInfo info, StreamingContext context)
        {
            SerializationInfoEnumerator enumerator = info.GetEnumerator();

            while (enumerator.MoveNext())
            {
                SerializationEntry entry = enumerator.Current;
                // Only the "members" entry is read; without it the list stays the empty one from
                // the field initializer.
                if (entry.Name == "members") members = (List<Profile2DMember>)info.GetValue(entry.Name, typeof(List<Profile2DMember>));
            }
        }
        #endregion

        #region Properties
        public int Count => members == null ? 0 : members.Count;
        public bool IsReadOnly => false;
        #endregion

        #region Methods
        /// <summary>
        /// The indexer is read-only; replacing a member means Remove then Add, which runs the LOD
        /// check again.
        /// </summary>
        public Profile2DMember this[int index]
        {
            get
            {
                return members[index];
            }
        }
        /// <summary>
        /// Add member to collection; a member with the same LOD must not already exist.
        /// </summary>
        /// <param name="member"></param>
        public void Add(Profile2DMember member)
        {
            // Uniqueness by LOD keeps FindMember unambiguous: adding a second Full member throws
            // ArgumentException and leaves the list unchanged.
            if (this.FindMember(member.LOD) != null)
                throw new ArgumentException("Member of LOD " + member.LOD.ToString() + " already exists in collection");

            members.Add(member);
        }

        public int IndexOf(Profile2DMember member)
        {
            // IndexOf, Contains and Remove use reference equality, since Profile2DMember defines
            // no Equals override.
            return members.IndexOf(member);
        }

        public bool Contains(Profile2DMember member)
        {
            return members.Contains(member);
        }

        public Profile2DMember FindMember(LevelOfDetail levelOfDetail)
        {
            // Returns the first member whose LOD matches, or null when none does or the list is
            // null.
            return members?.Where(x => x.LOD == levelOfDetail)?.FirstOrDefault();
        }

        public void Clear()
        {
            members.Clear();
        }

        public bool Remove(Profile2DMember member)
        {
            return members.Remove(member);
        }

        public void RemoveAt(int index)
        {
            members.RemoveAt(index);
        }

        public void RemoveByLOD(LevelOfDetail levelOfDetail)
        {
            // Walking backward keeps the indices of unvisited entries valid as items are removed.
            for (int i = members.Count - 1; i >= 0; i--)
            {
                if (members[i].LOD == levelOfDetail)
                    members.RemoveAt(i);
            }
        }

        public IEnumerator<Profile2DMember> GetEnumerator()
        {
            return members == null ? new List<Profile2DMember>().GetEnumerator() : members.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return members == null ? new List<Profile2DMember>().GetEnumerator() : members?.GetEnumerator();
        }

        /// <summary>
        /// Populates a <see cref="T:System.Runtime.Serialization.SerializationInfo" /> with the data needed to serialize the target object.
        /// </summary>
        /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo" /> to populate with data.</param>
        /// <param name="context">The destination (see <see cref="T:System.Runtime.Serialization.StreamingContext" />) for this serialization.</param>
        /// <exception cref="T:System.Security.SecurityException">The caller does not have the required permission.</exception>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("members", members);
        }

        public void CopyTo(Profile2DMember[] array, int arrayIndex)
        {
            // array must have room for Count items from arrayIndex on; otherwise the array indexer
            // throws partway through.
            for (int i = 0; i < Count; i++)
            {
                array[arrayIndex + i] = members[i];
            }
        }
        #endregion
    }
}
