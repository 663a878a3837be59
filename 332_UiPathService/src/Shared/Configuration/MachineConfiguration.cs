using System;
using Microsoft.Win32;

namespace UiPath.Shared.Configuration
{
    /// <summary>
    /// How the robot is installed on this machine.
    /// </summary>
    public static class MachineConfiguration
    {
        public const string RobotServiceName = "UiRobotSvc";

        /// <summary>
        /// True when the robot's Windows service is registered; on other systems, which have no service
        /// manager, when the robot service runs (its program, part 111, started by hand): its pipe exists.
        /// </summary>
        public static bool IsServiceInstalled
        {
            get
            {
                if (!OperatingSystem.IsWindows())
                    return UiPath.Service.Api.Communication.RobotServicesPipeExists;
                using var key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\" + RobotServiceName);
                return key != null;
            }
        }
    }

    /// <summary>
    /// The robot's settings shared by its programs.
    /// </summary>
    public static class SharedAppConfiguration
    {
        public static TelemetrySettings TelemetrySettings { get; } = new TelemetrySettings();
    }

    public class TelemetrySettings
    {
        /// <summary>Telemetry is sent unless the user turned it off.</summary>
        public bool IsEnabled { get; set; } = true;
    }
}
