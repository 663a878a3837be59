using System;

namespace UiPath.Orchestrator.Core.AutoScale
{
    /// <summary>
    /// The robot runtimes of a cloud machine template, combined where several need to grow.
    /// </summary>
    [Flags]
    public enum GrowthRuntimes
    {
        None = 0,
        Unattended = 1,
        NonProduction = 2,
        Headless = 4,
        TestAutomation = 8,
        AutomationCloud = 16,
        AutomationCloudTestAutomation = 32,
    }
}
