/*
 * Fulfils the entities manager contract without any entity commands, so the console host can
 * resolve IEntitiesManager.
 */
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Entities.Desktop.Installer.Services;

namespace UiPath.Studio.CommandLine.NoOpImplementations
{
    public class NoOpEntitiesManager : IEntitiesManager
    {
        /// <summary>
        /// All five command properties and ImportButtonDescription return null, so any caller must
        /// null-check them before executing a command or binding a button.
        /// </summary>
        public ICommandBase AddCommand
        {
            get
            {
                return null;
            }
        }

        public ICommandBase RemoveCommand
        {
            get
            {
                return null;
            }
        }

        public ICommandBase InstallCommand
        {
            get
            {
                return null;
            }
        }

        public ICommandBase UninstallCommand
        {
            get
            {
                return null;
            }
        }

        public ICommandBase RepairCommand
        {
            get
            {
                return null;
            }
        }

        public ButtonDescription ImportButtonDescription
        {
            get
            {
                return null;
            }
        }
    }
}
