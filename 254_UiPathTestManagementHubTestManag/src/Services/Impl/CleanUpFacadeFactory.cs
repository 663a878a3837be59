/*
 * Maps an ObjectType to a cleanup facade resolved from the service provider. Test cases and test
 * executions each get their own facade type, and any other value throws ArgumentException.
 */
using Microsoft.Extensions.DependencyInjection;
using System;
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

public class CleanUpFacadeFactory : ICleanUpFacadeFactory
{
    private readonly IServiceProvider _serviceProvider;

    public CleanUpFacadeFactory(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }

    /// <summary>
    /// GetService returns null when the facade type is not registered, so a supported type can
    /// still yield null.
    /// </summary>
    public ICleanUpFacade GetCleanUpFacade(ObjectType objectType) => objectType switch
    {
        ObjectType.TestCase => _serviceProvider.GetService<TestCaseCleanupFacade>(),
        ObjectType.TestExecution => _serviceProvider.GetService<TestExecutionCleanupFacade>(),
        _ => throw new ArgumentException($"No cleanup service available for {objectType}")
    };
}
