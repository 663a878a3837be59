/*
 * Reports whether integration tests are running by checking only whether the environment variable
 * is defined, and traces its value when it is.
 */
using System;
using System.Diagnostics;

namespace UiPath.Robot.Core;

public static class RunningTestsChecker
{
    private const string RunningTestsEnvVar = "UIPATH_ROBOT_RUNNING_TESTS";
    public static bool RunningTests()
    {
        string value = Environment.GetEnvironmentVariable(RunningTestsEnvVar);
        bool runningTests = value != null;
        if (runningTests)
        {
            Trace.TraceInformation($"Integration tests are running - using {RunningTestsEnvVar}: " + value);
        }
        return runningTests;
    }
}
