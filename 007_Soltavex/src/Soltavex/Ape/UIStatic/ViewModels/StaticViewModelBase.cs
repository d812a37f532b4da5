/*
 * Gives view models a PropertyChanged event and an internal helper that raises it for a named
 * property.
 */
namespace Soltavex.Ape.UIStatic.ViewModels
{
    public abstract class StaticViewModelBase : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        internal void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
