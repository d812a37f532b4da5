/*
 * Holds the single ApeDynamicEditMonitor used by the plug-in and exposes its active-block
 * operations as static calls. GetInstance creates the monitor on first use, and building it
 * subscribes its Rhino document and idle handlers. SetNull only drops the stored reference, so the
 * next GetInstance builds a new monitor.
 */
using Soltavex.Ape;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
namespace Soltavex.Ape
{
    public sealed class ApeDynED : ApeDynamicEditMonitor
    {
        private static ApeDynED _instance = null;

        public static bool editButtonPanelPressed { get; set; }
        private ApeDynED()//needs to be private!, dont remove
        {

        }

        #region static (99)

        public static ApeDynED GetInstance()
        {
            if (_instance == null)
                _instance = new ApeDynED();
            return _instance;

        }
        public static void SetNull()
        {
            _instance = null;

        }
        /// <summary>
        /// Every static wrapper from here on reads _instance directly, so GetInstance must have run
        /// since the last SetNull; otherwise the call throws NullReferenceException.
        /// </summary>
        public static int CountActiveBlocks()
        {
            return _instance._CountActiveBlocks();

        }
        public static void Add(ApeDynamicEditObject apeDynamicEditObject)
        {
            _instance._Add(apeDynamicEditObject);

        }

        public static void Remove(Guid blockID)
        {
            _instance._Remove(blockID);

        }
        public static bool IsEditEnabled(Guid blockId)
        {
            return _instance._IsEditEnabled(blockId);

        }

        public static ApeDynamicEditObject GetFromBockID(Guid blockId)
        {
            return _instance._GetFromBlockID(blockId);
        }

        internal static void RemoveDisplay(Guid parentId)
        {
            _instance._RemoveDisplayConduit(parentId);
        }

        internal static void ReplaceWrongGeometry(Guid id, GeometryBase geometry)
        {
            _instance._ReplaceWrongGeometry(id,geometry);
        }
        #endregion
    }
}
