/*
 * Enums for running jobs: setting keys, job execution status fixed at 0 through 6, and exit codes
 * where 0 means success and -1 an unknown error.
 */
namespace UiPath.Models
{
    public enum ExecSetting
    {
        /// <summary>
        /// SettingsDictionary.GetOrDefault looks these up by their name text, for example
        /// "TracingLevel", and ignores case.
        /// </summary>
        TracingLevel,
        KeepSessionConnected,
        LoginToConsole,
        SkipRDPRights,
        ResolutionWidth,
        ResolutionHeight,
        ResolutionDepth
    }

    public enum ExecutionStatus
    {
        JobMissing = 0,
        NotStarted = 1,
        Processing = 2,
        Cancelling = 3,
        Cancelled = 4,
        Error = 5,
        Finished = 6
    }

    public enum ExecutionExitCode
    {
        Success = 0,
        UnknownError = -1,
        ForceStop = 1001,
        Canceled = 1002
    }


}
