/*
 * Hub method that receives a command as a type name plus its JSON body.
 */
using System.Threading.Tasks;

namespace UiPath.Executor.Debugger.Client.SignalR.Services
{
    public interface IDebugHub
    {
        Task SendCommand(string commandType, string jsonCommand);
    }
}
