using UiPath.Project.ProjectData;
using UiPath.Studio.Contracts.Publish;

namespace UiPath.Studio.App.Projects.Services
{
    public static class OutputTypeExtensions
    {
        /// <summary>
        /// What a project of the output type publishes: a process (whatever its host), a library (an object
        /// library with <paramref name="isObjectLibrary"/>), tests; the default one is the project's own.
        /// </summary>
        public static PublishOutputType ToPublishOutputType(this OutputType outputType, bool isObjectLibrary)
        {
            switch (outputType)
            {
                case OutputType.Library:
                    return isObjectLibrary ? PublishOutputType.Objects : PublishOutputType.Library;
                case OutputType.Tests:
                case OutputType.TestProject:
                case OutputType.TestAutomationProcess:
                    return PublishOutputType.Tests;
                case OutputType.Process:
                case OutputType.InProcess:
                case OutputType.InternHostProcess:
                    return PublishOutputType.Process;
                default:
                    return PublishOutputType.OutputTypeOfTheProject;
            }
        }
    }
}
