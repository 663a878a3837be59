/*
 * Local process channel: sends messages asynchronously, receives them through OnMessageReceived,
 * and exposes a LocalProcessMessageReceived event.
 */
using System.Threading.Tasks;

namespace System.Activities.ViewModels.Interfaces
{
    public interface ILocalProcessCommunicationChannel
    {
        event EventHandler<LocalProcessEventArgs> LocalProcessMessageReceived;
        ValueTask SendMessageAsync(string message);
        void OnMessageReceived(string message);
    }
}
