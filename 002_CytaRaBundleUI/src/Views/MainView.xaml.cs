using System.Windows;

namespace CytaRa.BundleUI.Views
{
    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    public partial class MainView : Window
    {
        /// <summary>
        /// Shows the current screen of the wizard through the data template of its view model.
        /// </summary>
        public MainView()
        {
            InitializeComponent();
        }
    }
}
