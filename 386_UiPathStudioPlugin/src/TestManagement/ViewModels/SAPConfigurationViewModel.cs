using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Plugin.TestManagement.LocalizationResources;
using UiPath.Studio.Shared.ViewModels;

namespace UiPath.Studio.Plugin.TestManagement.ViewModels
{
    /// <summary>
    /// The SAP configuration dialog: the address of the SAP Solution Manager that the registration tool
    /// connects the studio to. OK is enabled once an address is entered.
    /// </summary>
    public class SAPConfigurationViewModel : DialogViewModelBase
    {
        private string _connectionIP;

        public delegate SAPConfigurationViewModel Factory();

        public SAPConfigurationViewModel(ICommandFactory commandFactory) : base(commandFactory)
        {
            Title = strings.SAPConfiguration_Title;
        }

        public string ConnectionIP
        {
            get => _connectionIP;
            set
            {
                SetIfChanged(value, ref _connectionIP);
                InvalidateOkCommand();
            }
        }

        protected override bool OkCommand_CanExecute(object parameter) => !string.IsNullOrWhiteSpace(ConnectionIP);
    }
}
