/*
 * Offers repair, uninstall and quit for an installed product. Repair and uninstall hand their
 * launch action to MainViewModel.Plan.
 */
using System.Windows.Input;
using CytaRa.BundleUI.Core;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace CytaRa.BundleUI.ViewModels
{
    /// <summary>
    /// First screen shown when detection finds the product installed.
    /// </summary>
    public class ModifyViewModel : SubViewModel
    {
        public ICommand RepairCommand { get; }
        public ICommand UninstallCommand { get; }
        /// <summary>
        /// Quit plans nothing: closing the window ends the dispatcher loop, after which WixBA calls
        /// Engine.Quit(0).
        /// </summary>
        public ICommand QuitCommand { get; } = new RelayCommand(param => WixBA.View.Close());

        public ModifyViewModel(MainViewModel mainViewModel)
                                : base(mainViewModel)
        {
            RepairCommand = new RelayCommand(param => { Main.Plan(LaunchAction.Repair); });
            UninstallCommand = new RelayCommand(param => { Main.Plan(LaunchAction.Uninstall); });
        }
    }
}
