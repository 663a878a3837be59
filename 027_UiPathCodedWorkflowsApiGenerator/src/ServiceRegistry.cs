/*
 * Sets up the generator's dependency registrations in two layers. RegisterGlobal puts the
 * file-system, generator-service and invalid-node-finder mappings on the root locator.
 * BuildContextualLocator derives a child locator through CreateNew and adds the per-generation
 * generators, syntax service and workflow builder, plus the caller's context object.
 * CreateAccessLocatorForContext derives a child with the same generator mappings but registers no
 * context.
 */
using System.Diagnostics.CodeAnalysis;

using UiPath.CodedWorkflowsApiGenerator.ActivitiesMetadata;
using UiPath.CodedWorkflowsApiGenerator.Interfaces;
using UiPath.CodedWorkflowsApiGenerator.Services;
using UiPath.Studio.Contracts;
using UiPath.Workflow.Operations.Serializer.Services;

using IFileSystem = System.IO.Abstractions.IFileSystem;
using FileSystem = System.IO.Abstractions.FileSystem;

namespace UiPath.CodedWorkflowsApiGenerator;

[SuppressMessage("Minor Bug", "S2325:Methods and properties that don't access instance data should be static",
    Justification = "Needed to support RegisterLocalIsolated().")]
internal static class ServiceRegistry
{
    /// <summary>
    /// Runs once on the root locator, from the factory, right after the locator is created. It must
    /// run before ICodedWorkflowsApiGeneratorService can be resolved.
    /// </summary>
    public static void RegisterGlobal(IServiceLocator serviceLocator)
    {
        serviceLocator.RegisterType<IFileSystem, FileSystem>();
        serviceLocator.RegisterType<ICodedWorkflowsApiGeneratorService, CodedWorklowsApiGeneratorService>();
        serviceLocator.RegisterType<IInvalidXamlNodesFinder, InvalidXamlNodesFinder>();
    }

    public static IServiceLocator BuildContextualLocator(
        IServiceLocator serviceLocator,
        ApiServiceGeneratorContext context)
    {
        // Each call builds a separate child locator, so generation runs with different contexts
        // keep their registrations apart.
        return serviceLocator.CreateNew(locator =>
        {
            locator.RegisterType<IActivityApiGenerator, ActivityApiGenerator>();
            locator.RegisterType<IActivityPackageApiGenerator, ActivityPackageApiGenerator>();
            locator.RegisterType<IActivityXamlWrapperGenerator, ActivityXamlWrapperGenerator>();
            locator.RegisterType<ISyntaxService, SyntaxService>();
            locator.RegisterType<IWorkflowActivityBuilderService, WorkflowActivityBuilderService>();

            locator.RegisterType<IActivityXamlWrapperGenerator, ActivityXamlWrapperGenerator>();
            // This registers the caller's own context object rather than a type, so every
            // contextual locator carries the context it was built for. The object is passed with
            // both its concrete type and its interface type.
            locator.RegisterInstance<IApiServiceGeneratorContext>(context, typeof(ApiServiceGeneratorContext),
                typeof(IApiServiceGeneratorContext));

            return true;
        });
    }

    /// <summary>
    /// Like BuildContextualLocator, these registrations go on the child locator given to the
    /// callback, but no context instance is registered.
    /// </summary>
    public static IServiceLocator CreateAccessLocatorForContext(IServiceLocator serviceLocator)
    {
        return serviceLocator.CreateNew(locator =>
        {
            locator.RegisterType<IActivityApiGenerator, ActivityApiGenerator>();
            locator.RegisterType<IActivityPackageApiGenerator, ActivityPackageApiGenerator>();
            locator.RegisterType<IActivityXamlWrapperGenerator, ActivityXamlWrapperGenerator>();
            locator.RegisterType<ISyntaxService, SyntaxService>();
            locator.RegisterType<IWorkflowActivityBuilderService, WorkflowActivityBuilderService>();
            locator.RegisterType<IActivityXamlWrapperGenerator, ActivityXamlWrapperGenerator>();

            return true;
        });
    }
}
