/*
 * Builds dependency-injection containers for turning workflows to and from YAML. Register adds
 * every workflow, YAML, configurator, visitor and type-inference service as a singleton.
 * RegisterForDeserializer and RegisterForSerializer each start a new collection, add the metadata
 * provider and an assembly container, call Register and build a provider. Visitors are merged into
 * one composite visitor, and the assign handlers are linked into a single chain for the type
 * inferrer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.LanguageModel.Workflow.Configurators;
using UiPath.LanguageModel.Workflow.Conversion;
using UiPath.LanguageModel.Workflow.DynamicActivities;
using UiPath.LanguageModel.Workflow.Interfaces;
using UiPath.LanguageModel.Workflow.Models;
using UiPath.LanguageModel.Workflow.TypeInferrence;
using UiPath.LanguageModel.Workflow.Visitors;
using UiPath.LanguageModel.Workflow.Yaml;
using Microsoft.Extensions.DependencyInjection;

namespace UiPath.LanguageModel.Workflow;

internal class ServiceRegistry
{
    public static void Register(IServiceCollection serviceCollection,
        Func<IServiceProvider, IEnumerable<IActivityModelVisitor>> externalVisitorsGetter,
        SerializationOptions serializationOptions = null, DeserializationOptions deserializationOptions = null)
    {
        // Options are registered only when supplied; a null argument leaves that options type
        // unregistered.
        if (serializationOptions is not null)
            serviceCollection.AddSingleton(_ => serializationOptions);

        if (deserializationOptions is not null)
            serviceCollection.AddSingleton(_ => deserializationOptions);

        // All services are singletons, so one provider hands the same instance to every consumer.
        // Factory lambdas run at first resolve, not here, which is why the inferrer factory can
        // use handlers registered after it. The composite visitor runs the built-in visitors in a
        // fixed order (dynamic, JIT generic argument, enhanced, multiple assign) and then any
        // external ones; a null getter adds none.
        serviceCollection
            .AddSingleton<IWorkflowGenerator, WorkflowGenerator>()
            .AddSingleton<IActivityDelegateConfigurator, ActivityDelegateConfigurator>()
            .AddSingleton<ICoreActivityConfigurator, CoreActivityConfigurator>()
            .AddSingleton<IDynamicActivityConfigurator, DynamicActivityConfigurator>()
            .AddSingleton<IConfigureActivityService, ConfigureActivityService>()
            .AddSingleton<ILMYamlSerializer, LMYamlSerializer>()
            .AddSingleton<ILMYamlDeserializer, LMYamlDeserializer>()
            .AddSingleton<IMultipleAssignVisitor, MultipleAssignVisitor>()
            .AddSingleton<IEnhancedActivityVisitor, EnhancedActivityVisitor>()
            .AddSingleton<IJitGenericArgVisitor, JitGenericArgVisitor>()
            .AddSingleton<IDynamicActivityVisitor, DynamicActivityVisitor>()
            .AddSingleton<IActivityModelVisitor>(p => new CompositeActivityModelVisitor(new List<IActivityModelVisitor>
                {
                    p.GetRequiredService<IDynamicActivityVisitor>(),
                    p.GetRequiredService<IJitGenericArgVisitor>(),
                    p.GetRequiredService<IEnhancedActivityVisitor>(),
                    p.GetRequiredService<IMultipleAssignVisitor>()
                }
                .Concat(externalVisitorsGetter?.Invoke(p) ?? Enumerable.Empty<IActivityModelVisitor>())
                .ToArray()))
            .AddSingleton<ICodeConverterService, CodeConverterService>()
            .AddSingleton<IActivityTypeInferrer>(p =>  // chain
            {
                // The handlers are shared singletons, so setting NextHandler changes the instances
                // every other consumer receives.
                var coreHandler = p.GetRequiredService<ICoreAssignHandler>();
                var systemHandler = p.GetRequiredService<ISystemAssignHandler>();
                var openGenericHandler = p.GetRequiredService<IOpenGenericHandler>();

                // The chain runs core, then system, then open generic. The open generic handler's
                // NextHandler is not set here, so it ends the chain.
                coreHandler.NextHandler = systemHandler;
                systemHandler.NextHandler = openGenericHandler;
                // The inferrer receives only the head of the chain and reaches the other handlers
                // through NextHandler.
                return new ActivityTypeInferrer(coreHandler);
            })
            .AddSingleton<IOpenGenericHandler, OpenGenericHandler>()
            .AddSingleton<ISystemAssignHandler, SystemAssignHandler>()
            .AddSingleton<ICoreAssignHandler, CoreAssignHandler>()
            .AddSingleton<IActivityFactoryWrapper, ActivityFactoryWrapper>()
            .AddSingleton<IUIAActivityConfigurator, UIAActivityConfigurator>()
            .AddSingleton<ITypeNameResolver, TypeNameResolver>()
            .AddSingleton<ILMYamlModelGenerator, LMYamlModelGenerator>();
    }

    /// <summary>
    /// Passes a null visitor getter, so only the four built-in visitors run. This path is the one
    /// that registers the activity factory.
    /// </summary>
    public static IServiceProvider RegisterForDeserializer(
        IMetadataReferenceProvider metadataProvider,
        IActivityFactory activityFactory,
        DeserializationOptions options,
        IAssemblyContainer? assemblyContainer = null)
    {
        var serviceCollection = new ServiceCollection()
            .AddSingleton(metadataProvider);

        serviceCollection
            .AddSingleton(activityFactory)
            .AddSingleton(assemblyContainer ?? new DefaultAssemblyContainer());

        Register(serviceCollection, null, deserializationOptions: options);

        // Each call builds a separate provider, so singletons are never shared between calls.
        return serviceCollection.BuildServiceProvider();
    }

    /// <summary>
    /// Unlike the deserializer path, no activity factory is registered here.
    /// </summary>
    public static IServiceProvider RegisterForSerializer(IMetadataReferenceProvider metadataProvider,
        IAssemblyContainer assemblyContainer,
        IActivityModelVisitor activityModelVisitor,
        SerializationOptions options)
    {
        var serviceCollection = new ServiceCollection()
            .AddSingleton(metadataProvider);

        serviceCollection.AddSingleton(assemblyContainer ?? new DefaultAssemblyContainer());

        // This getter runs when the composite visitor is first resolved. The caller's visitor, if
        // not null, is appended after the built-in visitors.
        Register(serviceCollection, p =>
        {
            var visitors = new List<IActivityModelVisitor>();

            if (activityModelVisitor is not null)
            {
                visitors.Add(activityModelVisitor);
            }

            return visitors;
        }, options);

        return serviceCollection.BuildServiceProvider();
    }
}
