/*
 * Telemetry labels for project output kinds; ProcessProject is the default value.
 */
namespace UiPath.CommandLine.Core.Telemetry.Data.Enums;

public enum OutputType
{
    ProcessProject,
    LibraryProject,
    TestProject,
    ObjectsProject,
    OutputTypeOfTheProject
}
