/*
 * Constant key names for log fields: level, message, log type, process name and version,
 * timestamp, identity, machine, robot, file, execution time, job id and fingerprint. Code that
 * uses these constants shares a single spelling for each key.
 */
namespace UiPath.Shared
{
    public static class SharedResources
    {
        public const string LevelKey = "level";
        public const string MessageKey = "message";
        public const string LogTypeKey = "logType";
        public const string ProcessNameKey = "processName";
        public const string ProcessVersionKey = "processVersion";
        public const string TimeStampKey = "timeStamp";
        public const string WindowsIdentityKey = "windowsIdentity";
        public const string MachineNameKey = "machineName";
        public const string RobotNameKey = "robotName";
        public const string FileNameKey = "fileName";
        public const string TotalExecutionTime = "totalExecutionTime";
        public const string ExecutionTimeSeconds = "totalExecutionTimeInSeconds";
        public const string JobId = "jobId";
        public const string FingerprintKey = "fingerprint";
    }
}
