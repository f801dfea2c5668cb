using System.ComponentModel;

namespace CytaRa.BundleUI.ViewModels
{
    /// <summary>
    /// Base for every view model: tells the views when a property has changed.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
