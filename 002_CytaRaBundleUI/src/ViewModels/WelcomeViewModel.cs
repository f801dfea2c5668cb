/*
 * Backs the first screen for a bundle that is not installed. Its commands either go to the options
 * screen, close the window, or call Main.Plan to start an install or an uninstall.
 */
using System.Windows.Input;
using CytaRa.BundleUI.Core;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace CytaRa.BundleUI.ViewModels
{
    public class WelcomeViewModel : SubViewModel
    {
        private bool _agreedToLicenseTerms;
        public ICommand OptionsCommand { get; }
        public ICommand InstallCommand { get; }
        public ICommand UninstallCommand { get; }
        public ICommand QuitCommand { get; } = new RelayCommand(param => WixBA.View.Close());


        public WelcomeViewModel(MainViewModel mainViewModel)
                                    : base(mainViewModel)
        {
            // Assigning the default false raises no notification because the setter returns early
            // on equal values.
            AgreedToLicenseTerms = false;
            // Enabled only when the terms are agreed and nothing is installed. WPF re-evaluates
            // this when requery is suggested, such as after detection completes.
            InstallCommand = new RelayCommand(
                                param => { Main.Plan(LaunchAction.Install); }
                                , param => (AgreedToLicenseTerms && !Main.Installed));
            // Has no CanExecute condition, so it stays enabled whatever the license or install
            // state.
            UninstallCommand = new RelayCommand(param => { Main.Plan(LaunchAction.Uninstall); } );
            OptionsCommand = new RelayCommand(param => { Main.SwitchToOptionsView(); });
        }


        public bool AgreedToLicenseTerms
        {
            get { return _agreedToLicenseTerms; }
            set
            {
                // The early return keeps repeated checkbox updates from raising PropertyChanged.
                if (value == _agreedToLicenseTerms) return;
                _agreedToLicenseTerms = value;
                OnPropertyChanged("AgreedToLicenseTerms");
            }
        }
    }
}
