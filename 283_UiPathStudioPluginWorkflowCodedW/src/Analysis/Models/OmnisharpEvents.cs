/*
 * Collects event name strings as static readonly fields on one static class. Because the fields
 * are readonly rather than const, they are not compile-time constants and cannot be used as switch
 * case labels or attribute arguments. The values mix lowercase, PascalCase and one colon-prefixed
 * name exactly as written, so any ordinal comparison has to use them unchanged.
 */
using System.Diagnostics.CodeAnalysis;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Models
{
    /// <summary>
    /// Keeps this constants-only class out of code coverage, since it contains no logic to
    /// exercise.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal static class OmnisharpEvents
    {
        public static readonly string Log = "log";
        public static readonly string StateChanged = "stateChanged";
        public static readonly string StdOut = "stdout";
        public static readonly string StdErr = "stderr";
        public static readonly string Error = "Error";
        public static readonly string ServerError = "ServerError";
        public static readonly string UnresolvedDependencies = "UnresolvedDependencies";
        public static readonly string PackageRestoreStarted = "PackageRestoreStarted";
        public static readonly string PackageRestoreFinished = "PackageRestoreFinished";
        public static readonly string ProjectChanged = "ProjectChanged";
        public static readonly string ProjectAdded = "ProjectAdded";
        public static readonly string ProjectRemoved = "ProjectRemoved";
        public static readonly string BackgroundDiagnosticStatus = "BackgroundDiagnosticStatus";
        public static readonly string MsBuildProjectDiagnostics = "MsBuildProjectDiagnostics";
        public static readonly string TestMessage = "TestMessage";
        public static readonly string BeforeServerInstall = "BeforeServerInstall";
        public static readonly string BeforeServerStart = "BeforeServerStart";
        public static readonly string ServerStart = "ServerStart";
        public static readonly string ServerStop = "ServerStop";
        public static readonly string MultipleLaunchTargets = "server:MultipleLaunchTargets";
        public static readonly string Started = "started";
        public static readonly string ProjectConfiguration = "ProjectConfiguration";
    }
}
