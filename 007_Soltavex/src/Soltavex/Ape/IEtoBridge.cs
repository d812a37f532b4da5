using Eto.Forms;
using Soltavex.Ape;
using System.ComponentModel;
using ApeCommon.Adapters;

namespace Soltavex.Ape
{
    /// <summary>
    /// Raises PropertyChanged so the Dynamic Editor can rebind when the control or adapter changes.
    /// </summary>
    public interface IEtoBridge : INotifyPropertyChanged
    {
        /// <summary>
        /// Tells the Dynamic Editor control what the Index position is for it's binding
        /// </summary>
        int BinderIndex { get; set; }
        /// <summary>
        /// Gets the IControlBinder for this IEtoBridge
        /// </summary>
        IControlBinder ControlBinder { get; }
        /// <summary>
        /// Gets the Group that this IEtoBridge belongs to
        /// </summary>
        string ControlGroup { get; }
        /// <summary>
        /// Gets the Name of the Eto Bridge
        /// </summary>
        string ControlName { get; }
        /// <summary>
        /// Determines if this IEtoBridge is expanded or not
        /// </summary>
        bool IsExpanded { get; set; }
        /// <summary>
        /// Gets or sets the EtoControl contained in this IEtoBridge
        /// </summary>
        Control EtoControl { get; set; }
        /// <summary>
        ///Gets or sets the Adapter 
        /// </summary>
        IUIAdapter Adapter { get; set; }
        
    }
}
