/*
 * Route paths for the shell satellite: studio state inspection and opening, closing and running a
 * project, each built by appending a segment to one base path.
 */
namespace UiPath.Automation.Plugin.Shell.Satellite
{
    public static class Constants
    {
        /// <summary>
        /// Root segment shared by every shell route below.
        /// </summary>
        public const string BaseUri = "/shell";

        // Inspection
        public const string InspectStudioStateUri = BaseUri + "/inspect/studio";

        // Project management
        public const string OpenProjectUri = BaseUri + "/project/open";
        public const string CloseProjectUri = BaseUri + "/project/close";
        public const string RunProjectInPipUri = BaseUri + "/project/runPip";
        public const string RunProjectUri = BaseUri + "/project/run";
    }
}
