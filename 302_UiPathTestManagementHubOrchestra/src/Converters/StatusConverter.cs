/*
 * AutoMapper type converter between two enums both named TestExecutionStatus, from the
 * Orchestrator one to the Test Manager one aliased as TMEnums.
 */
using AutoMapper;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Extensions;
using TMEnums = UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;

namespace UiPath.TestManagementHub.Orchestrator.Converters;
public class StatusConverter : ITypeConverter<TestExecutionStatus, TMEnums.TestExecutionStatus>
{
    /// <summary>
    /// Delegates to the ToTestExecutionStatus extension; destination and context are unused.
    /// </summary>
    public TMEnums.TestExecutionStatus Convert(TestExecutionStatus source, TMEnums.TestExecutionStatus destination, ResolutionContext context) =>
        source.ToTestExecutionStatus();
}
