namespace UiPath.Core.Resources
{
    /// <summary>The server's log message templates.</summary>
    public static class LogTmpl
    {
        /// <summary>{0}: the operation.</summary>
        public const string CompletedOperation = "Completed {0}.";
        /// <summary>{0}: the job type; {1}: the process key.</summary>
        public const string CreatingJobs = "Creating {0} jobs for the process {1}.";
        /// <summary>{0}: the job type; {1}: the process key; {2}: the execution key.</summary>
        public const string JobCreated = "Created {0} jobs for the process {1} (execution {2}).";
        /// <summary>{0}: the job type; {1}: the process key.</summary>
        public const string JobCreationFailed = "Creating {0} jobs for the process {1} failed.";
    }
}
