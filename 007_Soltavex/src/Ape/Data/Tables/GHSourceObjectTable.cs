/*
 * Holds a lazily created singleton list of GHSourceDocObject entries with no duplicates. Add
 * checks Contains first, and Contains and Remove both use GHSourceDocObject.Equals, so entries
 * whose source definitions refer to the same definition count as one.
 */
using ApeCommon.Data.Tables;
using Ape.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ape.Data.Tables
{
    public class GHSourceObjectTable
    {
        List<GHSourceDocObject> sourceObjects = new List<GHSourceDocObject>();
        private static GHSourceObjectTable gHSourceObjectTable;

        private GHSourceObjectTable()
        {
        }

        public static GHSourceObjectTable Instance
        {
            get
            {
                if (gHSourceObjectTable == null)
                    gHSourceObjectTable = new GHSourceObjectTable();
                return gHSourceObjectTable;

            }
        }

        public static int Count
        {
            get
            {
                return Instance.sourceObjects.Count;
            }
        }

        private void _Initialize()
        {

        }
        internal static void Add(GHSourceDocObject gHSourceDocObject)
        {
            // A second entry for an already stored definition is dropped without notice, and the
            // first one is kept.
            if (!Contains(gHSourceDocObject))
                Instance.sourceObjects.Add(gHSourceDocObject);
        }
        /// <summary>
        /// Removes the first stored entry that is equal by definition, not necessarily the same
        /// instance.
        /// </summary>
        static bool Remove(GHSourceDocObject gHSourceDocObject)
        {
            return Instance.sourceObjects.Remove(gHSourceDocObject);
        }

        internal static bool Contains(GHSourceDocObject gHSourceDocObject)
        {
            return Instance.sourceObjects.Contains(gHSourceDocObject);
        }

        #region Wrappers
        public static void Initialize()
        {
            Instance._Initialize();
        }


        #endregion
    }
}
