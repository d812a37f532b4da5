/*
 * Enumerates two possible results, Override and DoNothing, that callers can branch on.
 */
using ApeCommon.Adapters;
using Eto.Forms;
using Eto.Drawing;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhinoapi = Rhino;
using Serilog;
using System.Runtime.CompilerServices;

namespace Soltavex.Ape.UI.ViewModels
{
    public enum EtoSparkFileExportPopUpResult
    {
        Override,
        DoNothing
    }
}
