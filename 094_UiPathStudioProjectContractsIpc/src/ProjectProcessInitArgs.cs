using System;
using UiPath.Studio.Ipc.Shared.Models;

namespace UiPath.Studio.Project.Contracts.Ipc
{
    /// <summary>
    /// What the project process is started with: the services that it hosts.
    /// </summary>
    [Serializable]
    public sealed class ProjectProcessInitArgs : InitializeMultiServiceProcessArgs
    {
    }
}
