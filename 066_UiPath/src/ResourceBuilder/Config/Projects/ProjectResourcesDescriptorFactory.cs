/*
 * Builds one descriptor per metadata entry. It takes the entry's current version to get the
 * service name, version URI and provision type, and looks up localized kind and type names in the
 * translations for the requested language, keyed by resource key.
 */
using UiPath.ResourceBuilder.Models;
using UiPath.ResourceBuilder.Services.Metadata;
using UiPath.ResourceBuilder.Services.Translations;

namespace UiPath.ResourceBuilder.Config.Projects;

public class ProjectResourcesDescriptorFactory : IProjectResourcesDescriptorFactory
{
    private readonly IMetadataReader _metadataReader;
    private readonly ITranslationsReader _translationsReader;

    public ProjectResourcesDescriptorFactory(IMetadataReader metadataReader, ITranslationsReader translationReader)
    {
        _metadataReader = metadataReader;
        _translationsReader = translationReader;
    }

    public async Task<IEnumerable<ProjectResourceDescriptor>> CreateAsync(string projectType, string language, CancellationToken cancellationToken)
    {
        // Stays empty when the reader returns null, so the display-name lookups still run against
        // an empty map.
        var translations = new Dictionary<string, ServiceTranslations>();

        var serviceTranslations = await _translationsReader.GetTranslationsAsync(language, cancellationToken);

        if (serviceTranslations is not null)
        {
            // ToDictionary throws if two translations share a ResourceKey.
            translations = serviceTranslations.ToDictionary(x => x.ResourceKey);
        }

        // The Select is deferred. The lambda runs only when the caller enumerates the result, and
        // again on each later enumeration.
        return (await _metadataReader.GetAsync(cancellationToken)).Select(metadata =>
        {
            // First throws InvalidOperationException when no version is marked current. The
            // exception surfaces during enumeration, not inside CreateAsync.
            var version = metadata.Versions.First(v => v.Version.IsCurrent);
            var serviceName = version.ToServiceName();

            return new ProjectResourceDescriptor
            {
                Kind = metadata.Kind,
                Type = metadata.Type,
                ProvisionType = version.SupportsInLineCreation ? ProjectResourceProvisionType.Inline : ProjectResourceProvisionType.DeepLink,
                ServiceName = serviceName,
                Version = version.Version.Uri,
                ResourceKindDisplayName = ServiceTranslations.GetResourceKindDisplayName(translations, serviceName, metadata.Kind),
                ResourceKindPluralDisplayName = ServiceTranslations.GetResourceKindPluralDisplayName(translations, serviceName, metadata.Kind),
                ResourceTypeDisplayName = ServiceTranslations.GetResourceTypeDisplayName(translations, serviceName, metadata.Kind, metadata.Type)
            };
        });
    }
}
