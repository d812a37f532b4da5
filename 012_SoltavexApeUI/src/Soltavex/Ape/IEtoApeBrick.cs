/*
 * Declares the members that a UI element raising property-change notifications must expose. These
 * are an Eto expander with a header button and header input, lists of expanded label and input
 * controls, list data, and a Rhino object with its ID.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ApeCommon.Adapters;
using Eto.Forms;
using Soltavex.Ape.UI;
using Rhino;
using Rhino.DocObjects;
using Rhinoapi = Rhino;
using Rhino.Geometry;

namespace Soltavex.Ape
{
    public interface IEtoApeBrick : INotifyPropertyChanged
    {
        IUIAdapter Adapter { get; set; }
        int BinderIndex { get; set; }
        bool SuspendUpdate { get; set; }
        ApeEtoCustomExpander Expander { get; set; }
        bool IsBrickExpanded { get; set; }
        /// <summary>
        /// StartIndex has only a getter, so implementers compute or fix it and callers cannot
        /// assign it.
        /// </summary>
        int StartIndex { get; }
        List<Control> ExpandedLabels { get; set; }
        List<Control> ExpandedInputs { get; set; }
        List<string> ListDataStore { get; set; }
        Control HeaderInput { get; set; }
        ApeEtoCustomButton HeaderButton { get; set; }

        RhinoObject RhinoObj { get; set; }
        Guid RhinoObjID { get; set; }
    }
}
