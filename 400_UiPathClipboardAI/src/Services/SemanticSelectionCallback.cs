/*
 * Selection callback whose members do nothing: the toast and close methods return at once, both
 * ShowNotificationAsync overloads discard their input and return an already completed task, and
 * IsTopMostEnabled is always false.
 */
using System.Threading;
using System.Threading.Tasks;
using UiPath.Shared.Recorder.Contracts;

namespace UiPath.ClipboardAI.Services
{
    internal class SemanticSelectionCallback : ISelectionCallback
    {
        public bool IsTopMostEnabled => false;

        public void ShowSimpleToast(string message)
        {
        }

        public Task ShowNotificationAsync(string message, CancellationToken token)
        {
            return Task.CompletedTask;
        }

        public Task ShowNotificationAsync(INotificationInfo info, CancellationToken token)
        {
            return Task.CompletedTask;
        }

        public Task CloseToastAsync()
        {
            return Task.CompletedTask;
        }

        public void CloseNotification(bool persistentOnly = false)
        {
        }
    }
}
