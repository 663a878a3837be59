/*
 * Declares a handler contract whose single asynchronous method returns an integer result.
 */
using System.Threading.Tasks;

namespace UiPath.RemoteAgent.Services
{
    internal interface IAgentCommandHandler
    {
        Task<int> ExecuteAsync();
    }
}
