using System;
using System.Net.Http;
using UiPath.Shared;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.TestManagement.LocalizationResources;

namespace UiPath.Studio.Plugin.TestManagement.Utils
{
    /// <summary>
    /// Handles a failed call of the test manager from the dialogs' searches: a cancelled search (a newer one
    /// replaced it) and a refused sign-in are only traced; a failed request is shown to the user.
    /// </summary>
    public static class HttpExceptionHandler
    {
        public static void HandleHttpException(Exception exception, IMessageBoxService messageBoxService)
        {
            exception.Trace();
            if (exception is OperationCanceledException || exception is UnauthorizedAccessException)
            {
                return;
            }

            var message = exception is HttpRequestException ? string.Format(strings.Error_TestManagerRequestFailed, exception.Message) : exception.Message;
            messageBoxService.ShowError(message);
        }
    }
}
