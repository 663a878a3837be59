/*
 * Fixed permission name strings for S2S authorization, one constant per area such as robots,
 * queues, jobs, folders and test sets; the value of each constant is the same as its own name.
 */
namespace UiPath.Orchestrator.Core.Services.Authorization
{
    public static class S2SPermissionNames
    {
        /// <summary>
        /// Values are plain strings, so a typo in a literal still compiles; use these constants
        /// instead of repeating the text.
        /// </summary>
        public const string License = "License";
        public const string Settings = "Settings";
        public const string Robots = "Robots";
        public const string Machines = "Machines";
        public const string Execution = "Execution";
        public const string Assets = "Assets";
        public const string Queues = "Queues";
        public const string Jobs = "Jobs";
        public const string Users = "Users";
        public const string Administration = "Administration";
        public const string Audit = "Audit";
        public const string Webhooks = "Webhooks";
        public const string Monitoring = "Monitoring";
        public const string ML = "ML";
        public const string Tasks = "Tasks";
        public const string Analytics = "Analytics";
        public const string Folders = "Folders";
        public const string Forbidden = "Forbidden";
        public const string BackgroundTasks = "BackgroundTasks";
        public const string TestSets = "TestSets";
        public const string TestSetExecutions = "TestSetExecutions";
        public const string TestSetSchedules = "TestSetSchedules";
        public const string TestDataQueues = "TestDataQueues";
    }
}
