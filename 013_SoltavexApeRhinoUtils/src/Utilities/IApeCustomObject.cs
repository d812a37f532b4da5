/*
 * Contract for a change-notifying object that holds Rhino geometry and a refresh flag.
 */
using Rhino.Geometry;
using System.ComponentModel;

namespace Soltavex.Ape.RhinoUtils.Utilities
{
    public interface IApeCustomObject : INotifyPropertyChanged
    {
        bool NeedsRefresh { get; set; }
        GeometryBase Geometry { get; set; }
    }
}
