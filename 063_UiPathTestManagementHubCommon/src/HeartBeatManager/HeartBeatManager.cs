using System;
using System.Diagnostics;

namespace UiPath.TestManagementHub.Common.HeartBeatManager;

/// <summary>
/// Spaces out heartbeats of a long job: one is due when the manager first asks, then once each
/// interval; the clock restarts with every heartbeat that it allows.
/// </summary>
public class HeartBeatManager : IHeartBeatManager
{
    public static readonly TimeSpan HeartBeatInterval = TimeSpan.FromSeconds(30);

    private readonly Stopwatch _stopwatch = new();

    public bool ShouldSendHeartBeat()
    {
        if (_stopwatch.IsRunning && _stopwatch.Elapsed < HeartBeatInterval)
        {
            return false;
        }

        Restart();
        return true;
    }

    public void Start() => _stopwatch.Start();

    public void Reset() => _stopwatch.Reset();

    public void Restart() => _stopwatch.Restart();
}
