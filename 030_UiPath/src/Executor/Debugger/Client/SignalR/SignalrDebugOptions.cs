using System;
using System.Collections.Generic;

namespace UiPath.Executor.Debugger.Client.SignalR.Models
{
    /// <summary>The addresses of the web designer's backend and type cache.</summary>
    public interface IStudioWebOptions
    {
        string BackendUrl { get; }
        string TypeCacheUrl { get; }
    }

    /// <summary>Studio Web's addresses and feeds for a session whose project is built there.</summary>
    public class StudioWebOptions : IStudioWebOptions
    {
        public string BackendUrl { get; set; }
        public string TypeCacheUrl { get; set; }
        public IEnumerable<string> Feeds { get; set; }
    }

    /// <summary>The job arguments of a debugging session over the orchestrator's hub (base64 JSON).</summary>
    public class SignalrDebugOptions
    {
        public string SessionId { get; set; }
        public IEnumerable<string> SupportedProtocolVersions { get; set; }
        public Guid MasterJobId { get; set; }
        public string Culture { get; set; }
        public int StartExecutionTimeoutMilliseconds { get; set; } = 120000;
        public int AliveIntervalMilliseconds { get; set; } = 10000;
        public int AliveTimeoutMilliseconds { get; set; } = 60000;
        public bool IsAliveEnabled { get; set; } = true;
        public StudioWebOptions StudioWebOptions { get; set; }
    }

    /// <summary>A session's options with the orchestrator's address and the protocol version agreed.</summary>
    public class SignalrDebugSettings : SignalrDebugOptions
    {
        public const string HubPath = "signalr/debug";

        public SignalrDebugSettings(SignalrDebugOptions options)
        {
            SessionId = options.SessionId;
            SupportedProtocolVersions = options.SupportedProtocolVersions;
            MasterJobId = options.MasterJobId;
            Culture = options.Culture;
            StartExecutionTimeoutMilliseconds = options.StartExecutionTimeoutMilliseconds;
            AliveIntervalMilliseconds = options.AliveIntervalMilliseconds;
            AliveTimeoutMilliseconds = options.AliveTimeoutMilliseconds;
            IsAliveEnabled = options.IsAliveEnabled;
            StudioWebOptions = options.StudioWebOptions;
        }

        public string ServerUrl { get; set; }
        public Version ProtocolVersion { get; set; }
        public string HubUrl => $"{ServerUrl?.TrimEnd('/')}/{HubPath}?sessionId={Uri.EscapeDataString(SessionId ?? string.Empty)}";
    }
}
