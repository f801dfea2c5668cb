/*
 * Code-behind for a WPF page whose only work is loading its XAML layout in the constructor.
 */
using System.Windows.Controls;

namespace CytaRa.Incoming.VirtualPrinter.TransferApp.Pages
{
    /// <summary>
    /// Interaction logic for ContactingCytaRaPage.xaml
    /// </summary>
    public partial class ContactingCytaRaPage : Page
    {
        public ContactingCytaRaPage()
        {
            InitializeComponent();
        }
    }
}
