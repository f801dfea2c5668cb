/*
 * Reports uninstall progress to its view. The constructor subscribes to the engine's progress and
 * MSI message events, and each event is republished as a change-notified property.
 */
using System.Windows.Input;
using CytaRa.BundleUI.Core;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace CytaRa.BundleUI.ViewModels
{
    public class ProgressUninstallViewModel : SubViewModel
    {
        private int _progress;
        private string _message;
        private ICommand CancelCommand { get; }


        public ProgressUninstallViewModel(MainViewModel mainViewModel)
                                            : base(mainViewModel)
        {
            // These subscriptions last as long as the bootstrapper. ProgressViewModel subscribes
            // to the same events, so both screens update whichever one is on display.
            WixBA.Model.Bootstrapper.Progress += Bootstrapper_Progress;
            WixBA.Model.Bootstrapper.ExecuteMsiMessage += Bootstrapper_ExecuteMsiMessage;
            // The command is private and its action is empty.
            CancelCommand = new RelayCommand(o => { });
        }
        private void Bootstrapper_Progress(object sender, ProgressEventArgs e)
        {
            // Takes the engine's overall percentage for the whole operation rather than the
            // current package's share.
            Progress = e.OverallPercentage;
        }
        private void Bootstrapper_ExecuteMsiMessage(object sender, ExecuteMsiMessageEventArgs e)
        {
            // Only ActionStart messages change the text, so other message types leave the last
            // action name shown.
            if (InstallMessage.ActionStart == e.MessageType)
            {
                Message = e.Message;
            }
        }

        public int Progress
        {
            get { return _progress; }
            // Notifies on every assignment, even when the percentage has not changed.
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
