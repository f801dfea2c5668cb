/*
 * Window offering two URL names, "Test" and "Stage", as radio buttons built in code, plus an
 * always-open checkbox. Either button closes the window, and the caller reads Result afterward:
 * null after Cancel, or the chosen name and checkbox state after Open.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace CytaRa.Incoming.VirtualPrinter.TransferApp.Dialogs
{
    /// <summary>
    /// Interaction logic for ChooseWebUrlWindow.xaml
    /// </summary>
    public partial class ChooseWebUrlWindow : Window
    {
        public ChooseWebUrlDialogResult Result { get; private set; }

        public ChooseWebUrlWindow()
        {
            InitializeComponent();

            CreateRadioButtonChoices();
        }
        private void CreateRadioButtonChoices()
        {
            // "Test" starts checked, so Open has a selection unless the user changes it; both
            // buttons share panelUrls, so checking one unchecks the other.
            RadioButton radioButton = new RadioButton
            {
                Content = "Test",
                IsChecked = true,
                Margin = new Thickness(0, 10, 0, 0)
            };

            panelUrls.Children.Add(radioButton);

            radioButton = new RadioButton
            {
                Content = "Stage",
                IsChecked = false,
                Margin = new Thickness(0, 10, 0, 0)
            };

            panelUrls.Children.Add(radioButton);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // A null Result is how the caller tells a cancel apart from a choice.
            Result = null;

            this.Close();
        }
        private void btnOpen_Click(object sender, RoutedEventArgs e)
        {
            // Cast assumes every child of panelUrls is a RadioButton; the first checked one's
            // content becomes the name, or "" if none is checked.
            var urlName = panelUrls.Children.Cast<RadioButton>().FirstOrDefault(x => x.IsChecked == true)?.Content?.ToString() ?? "";

            Result = new ChooseWebUrlDialogResult
            {
                UrlName = urlName,
                AlwaysOpenSelected = cbAlwaysOpen.IsChecked == true
            };

            this.Close();
        }

        public class ChooseWebUrlDialogResult
        {
            public string UrlName { get; set; }
            public bool AlwaysOpenSelected { get; set; }
        }
    }
}
