using System;

namespace UiPath.Core.Activities
{
    // The system activities' option types that their design view models show; the activities
    // themselves are not in the sources.

    public enum StopStrategy { SoftStop, Kill }

    public enum ReferenceFilterStrategy { StartsWith, Equals }

    public enum ErrorType { Business, Application }

    public enum PathType { File, Folder }

    public enum AlertSeverity { Info, Success, Warning, Error, Fatal }

    public enum LogLevel { Trace, Info, Warn, Error, Fatal }

    public enum LogEntryType { No, ArgumentsOnly, WorkflowNameOnly, NameAndArguments }

    public enum LogExitType { No, ArgumentsOnly, WorkflowNameOnly, NameAndArguments }

    public enum InvokeProcessTargetSession { Current, Main, PictureInPicture }

    public enum CacheStrategyEnum { None, Execution, Global }

    public enum QueueItemPriority { High, Normal, Low }

    [Flags]
    public enum QueueItemStates
    {
        All = 0,
        New = 1,
        InProgress = 2,
        Failed = 4,
        Successful = 8,
        Abandoned = 16,
        Retried = 32,
        Deleted = 64
    }

    public enum ProcessingStatus { Successful, Failed }

    public enum SortOrder { Ascending, Descending }

    public enum OrchestratorAPIHttpMethods { GET, POST, PUT, PATCH, DELETE }

    /// <summary>Splits a text at the first separator: the text before it and the text after it.</summary>
    public class TextToLeftRight
    {
        public enum DefaultSeparators { NewLine, Space, Tab, Comma, Colon, SemiColon, EqualsSign, Custom }
    }

    /// <summary>Starts the workflow on a schedule.</summary>
    public class TimeTrigger
    {
        public enum TimeFrequency { MinuteByMinute, Hourly, Daily, Weekly, Monthly, SpecificDays, CronExpression }
    }

    /// <summary>Adds a collection of items to a queue.</summary>
    public class BulkAddQueueItems
    {
        /// <summary>All items or none (all-or-nothing), or each item on its own (process all independently).</summary>
        public enum CommitTypeEnum { AllOrNothing, ProcessAllIndependently }
    }
}
