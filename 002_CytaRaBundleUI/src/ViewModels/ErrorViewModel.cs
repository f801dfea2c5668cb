/*
 * Backs the error screen by keeping the shared main view model and offering one command that
 * closes the bootstrapper window.
 */
using System.Windows.Input;
using CytaRa.BundleUI.Core;

namespace CytaRa.BundleUI.ViewModels
{
    public class ErrorViewModel : SubViewModel
    {
        public ICommand QuitCommand { get; } = new RelayCommand(param => WixBA.View.Close());

        public ErrorViewModel(MainViewModel mainViewModel)
                                : base(mainViewModel)
        { }
    }
}
