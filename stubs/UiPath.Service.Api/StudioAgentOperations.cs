// Stand-in for the robot service's client API: the agent operations that a client process calls
// (access tokens, SignalR connection settings) and their messages. The robot service implements
// the operations; nothing here answers them.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Service.Api
{
    public interface IStudioAgentOperations
    {
        Task<string> GetAccessToken(GetAccessTokenStudioArgs args, CancellationToken cancellationToken = default);

        Task<SignalRConnectionSettings> GetSignalRConnectionSettings(ClientProcessMessage message, CancellationToken cancellationToken = default);

        /// <summary>The activity feeds of the server that the robot is connected to.</summary>
        Task<ServiceFeed[]> GetActivityFeeds(StudioAgentMessage message, CancellationToken cancellationToken = default);
    }

    /// <summary>A call made for a job that the robot runs.</summary>
    public class StudioAgentMessage : ClientProcessMessage
    {
        public Guid MasterJobId { get; set; }
    }

    public class ServiceFeed
    {
        public string Name { get; set; }
        public string Url { get; set; }
    }

    /// <summary>A call made on behalf of the client process that sends it.</summary>
    public class ClientProcessMessage : Message
    {
        /// <summary>The process that makes the call.</summary>
        public int ClientPid { get; set; } = System.Diagnostics.Process.GetCurrentProcess().Id;
    }

    public class GetAccessTokenStudioArgs
    {
        /// <summary>Asks for a new token instead of the cached one.</summary>
        public bool Refresh { get; set; }
        /// <summary>The scopes, separated by spaces.</summary>
        public string Scope { get; set; }
        public Guid MasterJobId { get; set; }
    }

    public class SignalRConnectionSettings
    {
        /// <summary>The transports allowed, as the flags of the SignalR client's transport type.</summary>
        public int Transports { get; set; }
        public bool SkipNegotiation { get; set; }
    }

    /// <summary>Where a job faulted; the robot keeps it in the exception's data.</summary>
    public partial class FaultedDetails
    {
    }
}
