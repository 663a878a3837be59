using System;

namespace UiPath.TestManagementHub.Common;

public static class TmhConstants
{
    /// <summary>
    /// How long one clone background task may run: the 600 seconds the other work-item background
    /// tasks are given.
    /// </summary>
    public static readonly TimeSpan CloneBackgroundTaskTimeout = TimeSpan.FromSeconds(600);
}
