/*
 * Reports install and repair progress to its view. In its constructor it hooks the engine's
 * progress and MSI message events, then copies each value into a property that raises change
 * notification.
 */
using System.Windows.Input;
using CytaRa.BundleUI.Core;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace CytaRa.BundleUI.ViewModels
{
    public class ProgressViewModel : SubViewModel
    {
        private int _progress;
        private string _message;
        private ICommand CancelCommand { get; }


        public ProgressViewModel(MainViewModel mainViewModel)
                                    : base(mainViewModel)
        {

            // ProgressUninstallViewModel hooks these same events, so this instance keeps updating
            // even while the other screen is displayed.
            WixBA.Model.Bootstrapper.Progress += Bootstrapper_Progress;
            WixBA.Model.Bootstrapper.ExecuteMsiMessage += Bootstrapper_ExecuteMsiMessage;
            CancelCommand = new RelayCommand(o => { });
        }
        private void Bootstrapper_Progress(object sender, ProgressEventArgs e)
        {
            // Uses the overall percentage across all packages, not the current package's progress.
            Progress = e.OverallPercentage;
        }
        private void Bootstrapper_ExecuteMsiMessage(object sender, ExecuteMsiMessageEventArgs e)
        {
            // Only action-start messages update Message, and every other message type is ignored.
            if (InstallMessage.ActionStart == e.MessageType)
            {
                Message = e.Message;
            }
        }

        public int Progress
        {
            get { return _progress; }
            // Raises PropertyChanged on every set, including repeated values.
            set
            {
                _progress = value;
                OnPropertyChanged("Progress");
            }
        }
        public string Message
        {
            get { return _message; }
            set
            {
                _message = value;
                OnPropertyChanged("Message");
            }
        }
    }
}
