using System;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.App.Desktop.Dialogs
{
    public static class MessageBoxServiceDialogExtensions
    {
        /// <summary>An error message box with the message of the error that happened.</summary>
        public static void ShowError(this IMessageBoxService service, Exception errorDetails)
            => service.ShowError(errorDetails?.Message);
    }
}
