/*
 * Contract for heartbeat timing: a send check plus start, reset and restart.
 */
namespace UiPath.TestManagementHub.Common.HeartBeatManager;


public interface IHeartBeatManager
{
    bool ShouldSendHeartBeat();

    void Start();

    void Reset();

    void Restart();
}
