using Rhino.Geometry;
using System;
using System.Collections.Generic;
using Rhino.Display;
using Rhino.DocObjects;
using ApeCommon.Data;

namespace Soltavex.Ape.Data
{
    /// <summary>
    /// Events triggered after Selection change on ApeListbox
    /// </summary>
    public class ApeSelectionEventArgs : EventArgs
    {
        /// <summary>
        /// List of selected Items
        /// </summary>
        public ApeDocObject[] SelectedObjects { get; set; }
    }
}
