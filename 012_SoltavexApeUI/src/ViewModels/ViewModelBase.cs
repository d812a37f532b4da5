/*
 * Shared INotifyPropertyChanged base; subclasses call RaisePropertyChanged with a property name to
 * notify bound views.
 */
using System.ComponentModel;

namespace Soltavex.Ape.UI.ViewModels
{
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        internal void RaisePropertyChanged(string propertyName)
        {
            // With no subscriber the event is null, and the call does nothing.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
