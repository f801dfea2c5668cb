using System.Windows.Controls;

namespace CytaRa.BundleUI.Views {
    /// <summary>
    /// Interaction logic for ProgressUninstallView.xaml
    /// </summary>
    public partial class ProgressUninstallView : UserControl {
        public ProgressUninstallView() {
            // Loads the markup; without this call the drawing's named shapes never exist.
            this.InitializeComponent();
        }
    }
}
