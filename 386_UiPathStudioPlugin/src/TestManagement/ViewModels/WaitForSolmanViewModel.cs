using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Plugin.TestManagement.LocalizationResources;
using UiPath.Studio.Shared.ViewModels;

namespace UiPath.Studio.Plugin.TestManagement.ViewModels
{
    /// <summary>
    /// The dialog shown after the test case went back to SAP Solution Manager: it tells the user to go on
    /// there, and closes when the user closes it.
    /// </summary>
    public class WaitForSolmanViewModel : DialogViewModelBase
    {
        public delegate WaitForSolmanViewModel Factory();

        public WaitForSolmanViewModel(ICommandFactory commandFactory) : base(commandFactory)
        {
            Title = strings.Solman_SAP_Error_Title;
        }

        public string Message => strings.WaitForSolman_Message;
    }
}
