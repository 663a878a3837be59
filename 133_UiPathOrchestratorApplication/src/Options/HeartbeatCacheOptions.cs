using System;

namespace UiPath.Orchestrator.Application.Options
{
    /// <summary>
    /// How long a robot's heartbeat answer stays in the heartbeat command cache; zero turns the
    /// cache off.
    /// </summary>
    public class HeartbeatCacheOptions
    {
        public TimeSpan CommandExpiration { get; set; }
    }
}
