using System.Windows.Input;
using CytaRa.BundleUI.Core;

namespace CytaRa.BundleUI.ViewModels
{
    /// <summary>
    /// Lets the user change the install folder before going back to the welcome screen.
    /// </summary>
    public class OptionsViewModel : SubViewModel
    {
        public ICommand BackCommand { get; }

        public OptionsViewModel(MainViewModel mainViewModel)
                                : base(mainViewModel)
        {
            BackCommand = new RelayCommand(param => { Main.SwitchToWelcomeView(); });
        }

        /// <summary>
        /// Read from and written to the engine variable, so the plan uses the folder chosen here.
        /// </summary>
        public string InstallDirectory
        {
            get { return WixBA.Model.InstallDirectory; }
            set
            {
                WixBA.Model.InstallDirectory = value;
                OnPropertyChanged("InstallDirectory");
            }
        }
    }
}
