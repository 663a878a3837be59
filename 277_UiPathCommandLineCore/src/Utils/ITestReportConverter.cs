/*
 * Converts a UiPathTestReport; the destination path, the expanded URL and the org unit id all
 * default to null.
 */
using UiPath.CommandLine.Core.Models.Reporting;

namespace UiPath.CommandLine.Core.Utils;

public interface ITestReportConverter
{
    Task Convert(
        UiPathTestReport reportRoot,
        string destinationFilePath = null,
        string expandedOrchestratorUrl = null,
        long? orgUnitId = null
    );
}
