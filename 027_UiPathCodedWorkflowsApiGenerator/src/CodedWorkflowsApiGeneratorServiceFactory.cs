/*
 * Lazily creates one process-wide service locator, runs the global registrations on it, and
 * resolves the generator service from it. The resolved service is cached, so later calls reuse
 * both the locator and the same instance.
 */
using System.Diagnostics.CodeAnalysis;

using UiPath.CodedWorkflowsApiGenerator.Interfaces;
using UiPath.Studio.Contracts;

namespace UiPath.CodedWorkflowsApiGenerator;

[ExcludeFromCodeCoverage]
public static class CodedWorkflowsApiGeneratorServiceFactory
{
    private static IServiceLocator _serviceLocator;
    private static ICodedWorkflowsApiGeneratorService _codedWorkflowsApiGeneratorService;

    public static ICodedWorkflowsApiGeneratorService CreateApiGeneratorService()
    {
        // Registration happens only while the locator is still null, so the resolve below always
        // sees the global mappings.
        if (_serviceLocator == null) PerformRegistrations();

        return _codedWorkflowsApiGeneratorService ??= _serviceLocator.ResolveType<ICodedWorkflowsApiGeneratorService>();
    }

    private static void PerformRegistrations()
    {
        _serviceLocator = Studio.App.ServiceLocator.ServiceLocator.New();

        ServiceRegistry.RegisterGlobal(_serviceLocator);
    }
}
