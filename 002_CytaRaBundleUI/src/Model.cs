using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace CytaRa.BundleUI
{
    /// <summary>
    /// What the view models reach of the running bootstrapper: its events, its engine, the command
    /// line and the install folder.
    /// </summary>
    public class Model
    {
        /// <summary>
        /// The engine variable that holds the install folder.
        /// </summary>
        private const string InstallFolderVariable = "InstallFolder";

        public Model(BootstrapperApplication bootstrapper)
        {
            Bootstrapper = bootstrapper;
        }

        public BootstrapperApplication Bootstrapper { get; }

        public Engine Engine => Bootstrapper.Engine;

        public Command Command => Bootstrapper.Command;

        public string InstallDirectory
        {
            get { return Engine.StringVariables[InstallFolderVariable]; }
            set { Engine.StringVariables[InstallFolderVariable] = value; }
        }
    }
}
