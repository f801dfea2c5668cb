using System.Windows.Input;
using CytaRa.BundleUI.Core;

namespace CytaRa.BundleUI.ViewModels
{
    /// <summary>
    /// Shown after a successful install or repair.
    /// </summary>
    public class CompleteViewModel : SubViewModel
    {
        public ICommand CloseCommand { get; } = new RelayCommand(param => WixBA.View.Close());

        public CompleteViewModel(MainViewModel mainViewModel)
                                    : base(mainViewModel)
        { }
    }
}
