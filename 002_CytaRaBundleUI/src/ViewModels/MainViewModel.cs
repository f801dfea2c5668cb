/*
 * Drives the installer screens from the bootstrapper engine's detect, plan and apply events,
 * picking which sub view model the window shows at each stage. Detection sets Installed and the
 * first screen. A screen's command or automatic planning then calls Plan, which records the action
 * and asks the engine to plan. PlanComplete starts Apply, and ApplyComplete shows a result screen
 * and, outside full display, closes or shuts down. The recorded action in _planAction is shared
 * across these steps.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using CytaRa.BundleUI.Core;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace CytaRa.BundleUI.ViewModels
{
    public class MainViewModel : BaseViewModel
    {
        /// <summary>
        /// Changed only through CurrentViewModel so that every switch raises a change notification
        /// for the binding.
        /// </summary>
        private BaseViewModel _currentViewModel;
        private bool _installed;
        /// <summary>
        /// Written by Plan and read after apply, both to choose the complete screen and to decide
        /// whether the app is started.
        /// </summary>
        private LaunchAction _planAction;
        /// <summary>
        /// These five screens are created once in the constructor and reused, while the complete
        /// and error screens are created anew on each switch.
        /// </summary>
        public WelcomeViewModel WelcomeViewModel { get; }
        public ModifyViewModel ModifyViewModel { get; }
        public OptionsViewModel OptionsViewModel { get; }
        public ProgressViewModel ProgressViewModel { get; }
        public ProgressUninstallViewModel ProgressUninstallViewModel { get; }

        public bool Installed
        {
            get { return _installed; }
            set
            {
                _installed = value;
                OnPropertyChanged("Installed");
            }
        }

        /// <summary>
        /// Set by ParseCommandLine when /runapp is passed, and read only in ApplyComplete.
        /// </summary>
        public bool RunAppOnExit { get; set; } = false;

        /// <summary>
        /// The sub view models are built before the event subscriptions because the handlers assign
        /// them to CurrentViewModel.
        /// </summary>
        public MainViewModel()
        {
            WelcomeViewModel = new WelcomeViewModel(this);
            ModifyViewModel = new ModifyViewModel(this);
            OptionsViewModel = new OptionsViewModel(this);
            ProgressViewModel = new ProgressViewModel(this);
            ProgressUninstallViewModel = new ProgressUninstallViewModel(this);


            WixBA.Model.Bootstrapper.DetectBegin += Bootstrapper_DetectBegin;
            WixBA.Model.Bootstrapper.DetectComplete += Bootstrapper_DetectComplete;

            WixBA.Model.Bootstrapper.PlanBegin += Bootstrapper_PlanBegin;
            WixBA.Model.Bootstrapper.PlanComplete += Bootstrapper_PlanComplete;

            WixBA.Model.Bootstrapper.ApplyComplete += Bootstrapper_ApplyComplete;

        }

        /// <summary>
        /// An installed bundle opens on the Modify screen, and an uninstalled one opens on the
        /// Welcome screen.
        /// </summary>
        private void Bootstrapper_DetectBegin(object sender, DetectBeginEventArgs e)
        {
            Installed = e.Installed;

            WixBA.Model.Engine.Log(LogLevel.Standard, "Detection begun");

            if (Installed)
            {
                CurrentViewModel = ModifyViewModel;
            }
            else
            {
                CurrentViewModel = WelcomeViewModel;
            }
        }
        /// <summary>
        /// An Uninstall command wins regardless of detection status. After a successful detection
        /// (status 0 or more), a non-full display plans at once, while a full display waits for the
        /// user. A failed detection shows the error screen.
        /// </summary>
        private void Bootstrapper_DetectComplete(object sender, DetectCompleteEventArgs e)
        {
            ParseCommandLine();
            WixBA.Model.Engine.Log(LogLevel.Standard, "Detection complete");
            if (WixBA.Model.Command.Action == LaunchAction.Uninstall)
            {
                WixBA.Model.Engine.Log(LogLevel.Verbose, "Invoking automatic plan for uninstall");
                // This calls BeginUninstall directly rather than going through Plan, so
                // _planAction keeps its earlier value.
                BeginUninstall();
            }
            else if (e.Status >= 0)
            {
                if (WixBA.Model.Command.Display != Display.Full)
                {
                    WixBA.Model.Engine.Log(LogLevel.Verbose, "Invoking automatic plan for non-interactive mode.");
                    Plan(WixBA.Model.Command.Action);
                }
            }
            else
            {
                SwitchToErrorView();
            }
            // Asks WPF to requery every command's CanExecute on the UI thread, so that buttons
            // such as Install reflect the new Installed value.
            WixBA.Dispatcher.Invoke(CommandManager.InvalidateRequerySuggested);
        }
        /// <summary>
        /// Each argument is matched whole and case-insensitively, so "/RUNAPP" sets the flag but
        /// "/runapp:yes" does not. All other switches are only logged.
        /// </summary>
        private void ParseCommandLine()
        {
            WixBA.Model.Engine.Log(LogLevel.Standard, "Parsing command line args");

            var args = WixBA.Model.Bootstrapper.Command.GetCommandLineArgs();
            foreach (string switchParam in args)
            {
                WixBA.Model.Engine.Log(LogLevel.Standard, "Found command line switch: " + switchParam);
                if (switchParam.Equals("/runapp", StringComparison.InvariantCultureIgnoreCase))
                {
                    WixBA.Model.Engine.Log(LogLevel.Standard, "Set installer to launch application on exit");
                    RunAppOnExit = true;
                }
            }
        }
        private void Bootstrapper_PlanBegin(object sender, PlanBeginEventArgs e) { }
        /// <summary>
        /// On a successful plan, apply starts with ViewWindowHandle as the engine's parent window,
        /// so the handle must be set before planning. A failed plan shows the error screen.
        /// </summary>
        private void Bootstrapper_PlanComplete(object sender, PlanCompleteEventArgs e)
        {
            if (e.Status >= 0)
            {
                WixBA.Model.Engine.Apply(ViewWindowHandle);
            }
            else
            {
                SwitchToErrorView();
            }
        }
        /// <summary>
        /// The result screen is set first. Then full display only refreshes command states, passive
        /// display closes the window, and every other display mode shuts down the dispatcher.
        /// </summary>
        private void Bootstrapper_ApplyComplete(object sender, ApplyCompleteEventArgs e)
        {
            if (e.Status >= 0)
            {
                SwitchToCompleteView();
            }
            else
            {
                SwitchToErrorView();
            }

            if(Display.Full == WixBA.Model.Command.Display)
            {
                WixBA.Dispatcher.Invoke(CommandManager.InvalidateRequerySuggested);
            }
            else
            {
                if (Display.Passive == WixBA.Model.Command.Display)
                {
                    WixBA.Model.Engine.Log(LogLevel.Verbose, "Automatically closing the window for non-interactive install");
                    // Closing is queued on the UI dispatcher, which owns the window, rather than
                    // called from this handler.
                    WixBA.Dispatcher.BeginInvoke(new Action(WixBA.View.Close));
                }
                else
                {
                    WixBA.Dispatcher.InvokeShutdown();
                }

                // The app is started only in non-full modes, after a successful install or repair,
                // as a failed apply or an uninstall leaves no app to start.
                if (RunAppOnExit && e.Status >= 0
                    && (_planAction == LaunchAction.Install || _planAction == LaunchAction.Repair))
                {
                    #region Launch application
                    WixBA.Model.Engine.Log(LogLevel.Standard, "Launching application");
                    // The path is the install directory plus a fixed relative file name.
                    // Process.Start throws if that file cannot be started, and nothing here
                    // catches the exception.
                    Process.Start(string.Format(@"{0}\TransferApp\CytaRa.Incoming.VirtualPrinter.TransferApp.exe"
                                                , WixBA.Model.InstallDirectory));
                    #endregion
                }
            }
        }
        /// <summary>
        /// The Equals check skips the notification when the same instance is assigned again. The
        /// complete and error screens are new instances, so they always notify.
        /// </summary>
        public BaseViewModel CurrentViewModel
        {
            get { return _currentViewModel; }
            set
            {
                if (Equals(value, _currentViewModel)) return;
                _currentViewModel = value;
                OnPropertyChanged("CurrentViewModel");
            }
        }

        /// <summary>
        /// Passed to Engine.Apply in PlanComplete.
        /// </summary>
        public IntPtr ViewWindowHandle { get; set; }

        public void SwitchToWelcomeView()
        {
            CurrentViewModel = WelcomeViewModel;
        }
        public void SwitchToOptionsView()
        {
            CurrentViewModel = OptionsViewModel;
        }
        /// <summary>
        /// When Installed is true the uninstall progress screen is shown. For example, installing
        /// from the Welcome screen on a fresh machine shows ProgressViewModel.
        /// </summary>
        public void SwitchToProgressView()
        {

            if (Installed)
            {
                CurrentViewModel = ProgressUninstallViewModel;
            }
            else
            {
                CurrentViewModel = ProgressViewModel;
            }
        }
        /// <summary>
        /// Install and Repair lead to CompleteViewModel, and any other recorded action, including
        /// Uninstall, leads to CompleteUninstallViewModel.
        /// </summary>
        private void SwitchToCompleteView()
        {
            if ((_planAction == LaunchAction.Install) || (_planAction == LaunchAction.Repair))
            {
                CurrentViewModel = new CompleteViewModel(this);
            }
            else
            {
                CurrentViewModel = new CompleteUninstallViewModel(this);
            }
        }
        private void SwitchToErrorView()
        {
            CurrentViewModel = new ErrorViewModel(this);
        }

        /// <summary>
        /// The action is recorded before dispatching. Actions other than Uninstall, Install and
        /// Repair are logged and show the error screen without asking the engine to plan.
        /// </summary>
        public void Plan(LaunchAction action)
        {
            _planAction = action;
            switch (action)
            {
                case LaunchAction.Uninstall:
                    BeginUninstall();
                    break;
                case LaunchAction.Install:
                    BeginInstall();
                    break;
                case LaunchAction.Repair:
                    BeginRepair();
                    break;
                default:
                    WixBA.Model.Engine.Log(LogLevel.Standard, string.Format("Unexpected action plan: {0}", action));
                    SwitchToErrorView();
                    break;
            }
        }

        private void BeginInstall()
        {
            WixBA.Model.Engine.Plan(LaunchAction.Install);
            SwitchToProgressView();
        }
        private void BeginUninstall()
        {
            WixBA.Model.Engine.Plan(LaunchAction.Uninstall);
            SwitchToProgressView();
        }
        private void BeginRepair()
        {
            WixBA.Model.Engine.Plan(LaunchAction.Repair);
            // Repair bypasses SwitchToProgressView, so it shows the install progress screen even
            // when Installed is true.
            CurrentViewModel = ProgressViewModel;
        }
    }
}
