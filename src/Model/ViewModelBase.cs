using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace EltaRo.Model
{
    /// <summary>
    /// Base of the bound models: a setter stores its value through SetProperty, which tells the
    /// view under the calling property's name.
    /// </summary>
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            field = value;
            OnPropertyChanged(propertyName);
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
