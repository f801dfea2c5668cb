/*
 * Base for the screens, holding the MainViewModel through which a screen switches views or starts
 * planning.
 */
namespace CytaRa.BundleUI.ViewModels
{
    public class SubViewModel : BaseViewModel
    {
        public SubViewModel(MainViewModel mainViewModel)
        {
            Main = mainViewModel;
        }


        public MainViewModel Main { get; set; }
    }
}
