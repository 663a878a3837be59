/*
 * AutoMapper type converter that turns an Orchestrator TestExecutionStatus into a Test Manager
 * Result by handing the value to the ToResult extension.
 */
using AutoMapper;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Extensions;
using Result = UiPath.TestManagementHub.TestManagement.Abstractions.DTOs.Result;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;

namespace UiPath.TestManagementHub.Orchestrator.Converters;
public class ResultConverter : ITypeConverter<TestExecutionStatus, Result>
{
    /// <summary>
    /// Destination and context are ignored; the result depends only on source.
    /// </summary>
    public Result Convert(TestExecutionStatus source, Result destination, ResolutionContext context) =>
        source.ToResult();
}
