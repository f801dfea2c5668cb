using System.Windows.Interop;
using System.Windows.Threading;
using CytaRa.BundleUI.ViewModels;
using CytaRa.BundleUI.Views;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

[assembly: BootstrapperApplication(typeof(CytaRa.BundleUI.WixBA))]

namespace CytaRa.BundleUI
{
    /// <summary>
    /// The bootstrapper application that Burn loads: it shows the wizard and runs its dispatcher
    /// until the window closes.
    /// </summary>
    public class WixBA : BootstrapperApplication
    {
        public static Model Model { get; private set; }

        public static MainView View { get; private set; }

        public static Dispatcher Dispatcher { get; private set; }

        protected override void Run()
        {
            Model = new Model(this);
            Dispatcher = Dispatcher.CurrentDispatcher;

            var viewModel = new MainViewModel();
            View = new MainView { DataContext = viewModel };
            viewModel.ViewWindowHandle = new WindowInteropHelper(View).EnsureHandle();
            View.Closed += (sender, e) => Dispatcher.InvokeShutdown();

            Engine.Detect();
            // Quiet and embedded runs apply without a window.
            if (Command.Display == Display.Full || Command.Display == Display.Passive)
            {
                View.Show();
            }

            Dispatcher.Run();
            Engine.Quit(0);
        }
    }
}
