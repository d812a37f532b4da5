using ApeCommon.Adapters;
using Soltavex.Ape.CommonUtils;
using Soltavex.Ape.RhinoUtils;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;

namespace Soltavex.Ape.DynamicEdit.CustomObjects
{
    /// <summary>
    /// The base interface for all of the CUSTOM ape UserData.
    /// </summary>
    public interface IApeCustomUserData
    {
        /// <summary>
        /// Id of the Rhino object carrying this data; ReplaceGeometry swaps that object's geometry.
        /// </summary>
        Guid parentID { get; set; }
        int BinderIndex { get; set; }
        /// <summary>
        /// Position of the value within the binder chosen by BinderIndex.
        /// </summary>
        int ValueIndex { get; set; }
        Guid UserDataID { get; set; }
        bool ReplaceGeometry(RhinoObject rhinoObject);
    }
}
