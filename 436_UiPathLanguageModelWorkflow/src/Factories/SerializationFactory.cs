/*
 * Public entry point that registers services through ServiceRegistry for either serialization or
 * deserialization and resolves the matching serializer or deserializer. GetRequiredService throws
 * if that service was not registered.
 */
using Microsoft.Extensions.DependencyInjection;
using UiPath.LanguageModel.Workflow.Interfaces;
using UiPath.LanguageModel.Workflow.Models;

namespace UiPath.LanguageModel.Workflow.Factories;

/// <summary>
/// Provides factory methods for creating instances of custom serializers and deserializers tailored to YAML.
/// </summary>
public static class SerializationFactory
{
    public static ILMYamlSerializer CreateSerializer(
        IAssemblyContainer assemblyContainer,
        IActivityModelVisitor activityModelVisitor,
        SerializationOptions options)
    {
        var serializerService = ServiceRegistry.RegisterForSerializer(
            assemblyContainer,
            activityModelVisitor,
            options);
        return serializerService.GetRequiredService<ILMYamlSerializer>();
    }

    public static ILMYamlDeserializer CreateDeserializer(
        IActivityFactory activityFactory,
        IJitGeneratorService jitGeneratorService,
        Activities.Api.Base.IAccessProvider accessProvider,
        string organizationId,
        string tenantId,
        DeserializationOptions options,
        IAssemblyContainer? assemblyContainer = null)
    {
        // The organization and tenant ids are written onto the caller's options object before
        // registration, so the registered options carry them and the caller's instance is changed.
        options.OrganizationId = organizationId;
        options.TenantId = tenantId;

        var deserializerService = ServiceRegistry.RegisterForDeserializer(
            activityFactory,
            jitGeneratorService,
            accessProvider,
            options,
            assemblyContainer);
        return deserializerService.GetRequiredService<ILMYamlDeserializer>();
    }
}
