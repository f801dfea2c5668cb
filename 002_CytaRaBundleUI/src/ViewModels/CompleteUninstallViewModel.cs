/*
 * Offers only a close command. Closing WixBA.View shuts down the dispatcher, so WixBA.Run goes on
 * to Engine.Quit.
 */
using System.Windows.Input;
using CytaRa.BundleUI.Core;

namespace CytaRa.BundleUI.ViewModels
{
    /// <summary>
    /// Shown after a successful uninstall.
    /// </summary>
    public class CompleteUninstallViewModel : SubViewModel
    {
        public ICommand CloseCommand { get; } = new RelayCommand(param => WixBA.View.Close());

        public CompleteUninstallViewModel(MainViewModel mainViewModel)
                                            : base(mainViewModel)
        { }
    }
}
