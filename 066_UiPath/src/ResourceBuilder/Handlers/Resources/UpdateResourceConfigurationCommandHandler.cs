/*
 * Applies a list of property values to one resource of a loaded solution and returns that
 * resource's configuration with secrets masked. The handler finds the resource by key and rejects
 * the request if property names repeat when case is ignored. It then looks up each property's
 * metadata, and unknown, reference, read-only and non-editable properties are skipped without an
 * error. Secret values go through UpsertResourceSecretCommand so the spec keeps only a key, a name
 * change is checked against other resources of the same kind, and any other value is validated
 * against its metadata. Validation failures are collected and thrown together before the solution
 * is saved, and SaveChangesAsync runs only when some value actually changed.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using FluentValidation.Results;
using Microsoft.Extensions.Logging;
using UiPath.ResourceBuilder.Clients.AutomationSolutions;
using UiPath.ResourceBuilder.Commands;
using UiPath.ResourceBuilder.Extensions;
using UiPath.ResourceBuilder.Handlers.Overwrites.Models;
using UiPath.ResourceBuilder.Helpers;
using UiPath.ResourceBuilder.Models.FileDefinitions;
using UiPath.ResourceBuilder.Models.Response;
using UiPath.ResourceBuilder.Serialization;
using UiPath.ResourceBuilder.Services;
using UiPath.ResourceBuilder.Services.Metadata;
using UiPath.Solutions.Core.Abstractions.Mediator;

namespace UiPath.ResourceBuilder.Handlers.Resources;

public class UpdateResourceConfigurationCommandHandler(
	IServiceProvider serviceProvider,
	IMetadataReader metadataReader,
	IAgnosticObjectSerializer agnosticSerializer,
	IResourceOverwritesService resourceOverwritesService,
	ILogger<UpdateResourceConfigurationCommandHandler> logger)
	: ICommandHandler<UpdateResourceConfigurationCommand, ResourceConfiguration>
{
	public async Task<ResourceConfiguration> HandleAsync(UpdateResourceConfigurationCommand command, CancellationToken cancellationToken = default)
	{
		logger.LogInformation("Update configuration for resource {resourceKey} from solution {solution}", command.ResourceKey, command.Context);
		SolutionDefinition solutionDefinition = await command.Context.LoadAsync(cancellationToken);
		// The key match here is exact and case-sensitive, unlike the property-name checks below.
		ResourceDefinition? resource = solutionDefinition.Resources.ToList().Find(x => x.Key == command.ResourceKey);
		if (resource == null)
		{
			logger.LogError("Solution resource with key {key} not found in solution {solution}", command.ResourceKey, command.Context);
			throw new UiPath.Solutions.Core.Abstractions.ValidationException(nameof(command.ResourceKey), "1000", Localization.LocalizableMessage.Create("SolutionResourceKeyNotFound", command.ResourceKey).ToString());
		}

		bool updated = false;
		// A null list becomes empty, so an empty request changes nothing, skips the save and just
		// returns the current configuration.
		command.Properties ??= [];

		// Check for duplicate property names (case-insensitive)
		var duplicates = command.Properties
			.GroupBy(prop => prop.Property.ToLowerInvariant())
			.Select(g => new { Property = g.Key, Count = g.Count() })
			.Where(x => x.Count > 1)
			.ToList();

		if (duplicates.Count > 0)
		{
			// For example, "Name" and "name" group under "name", so the log shows 'name' (2
			// times).
			string duplicateNames = string.Join(", ", duplicates.Select(d => $"'{d.Property}' ({d.Count} times)"));
			logger.LogError("Duplicate property names found: {DuplicateNames}", duplicateNames);
			throw new UiPath.Solutions.Core.Abstractions.ValidationException(nameof(command.Properties), "2003", Localization.LocalizableMessage.Create("Resources_DuplicateProperties").ToString());
		}

		var propertiesMetadata = await metadataReader.GetPropertyMetadataAsDictionaryAsync(resource.ToResourceIdentifier(false, false), cancellationToken);

		// currentConfiguration is the resource's own Spec dictionary rather than a copy, so the
		// writes below change the resource in memory.
		var currentConfiguration = resource.Spec;
		var errors = new List<ValidationFailure>();
		foreach (var prop in command.Properties)
		{
			// A property with no metadata, a reference property or a read-only one is ignored
			// rather than reported.
			if (propertiesMetadata.TryGetValue(prop.Property, out var metadata) && !metadata.IsAnyReferenceProperty && !metadata.IsReadOnly)
			{
				if (metadata.IsSecretProperty)
				{
					// Secret values are not stored in the spec, only the key that the secret
					// command returns.
					await HandleSecretProperty(currentConfiguration, prop, metadata);
				}
				else if (!ResourceConfigurationSpecHelper.IsNonEditableProperty(metadata.Property))
				{
					if (metadata.IsNameProperty())
					{
						// Name changes skip metadata validation and are applied, or rejected as
						// duplicates, by ValidateResourceNameProperty.
						ValidateResourceNameProperty(resource, prop.ConfiguredValue, metadata);
						continue;
					}

					var resourceProperty = new UiPath.Solutions.Core.Abstractions.ResourceProperty(metadata.Property, prop.ConfiguredValue);
					// Failures are gathered across all properties so that a single exception
					// reports them all.
					var propertyErrors = ResourcePropertyValidationHelper.ValidatePropertyAgainstMetadata(resourceProperty, metadata, UiPath.Solutions.Core.Abstractions.ResourceValidationOptions.ConfigTime);
					if (propertyErrors.Count > 0)
					{
						errors.AddRange(propertyErrors);
					}
					else
					{
						// The spec key is metadata.Property, not prop.Property, so the stored
						// entry keeps the metadata's spelling of the name.
						currentConfiguration[metadata.Property] = resourceProperty.Value;
						updated = true;
					}
				}
			}
		}

		if (errors.Count > 0)
		{
			logger.LogError("Errors appeared while validating properties against metadata: {errors}", string.Join(", ", errors.Select(e => e.ErrorMessage ?? "")));
			throw new UiPath.Solutions.Core.Abstractions.ValidationException(errors);
		}

		// The response spec comes from GetMaskedSecretSpecProperties, so secret entries are masked
		// in the returned configuration.
		Dictionary<string, object> maskedSecretProperties = ResourceConfigurationSpecHelper.GetMaskedSecretSpecProperties(propertiesMetadata, currentConfiguration);

		ResourceConfiguration configuration = new ResourceConfiguration(command.ResourceKey)
		{
			Spec = agnosticSerializer.MakeAgnostic(maskedSecretProperties),
			ResourceOverwrite = await resourceOverwritesService.GetResourceOverwriteData(command.Context, resource, cancellationToken)
		};

		if (updated)
		{
			// Reached only when a value was written, a secret key changed or the name changed.
			await command.Context.SaveChangesAsync(cancellationToken);
		}

		return configuration;

		async Task HandleSecretProperty(Dictionary<string, object> currentConfiguration, ConfigurationProperty prop, UiPath.Solutions.Core.Abstractions.ResourcePropertyMetadata metadata)
		{
			// A null value becomes an empty string, which the secret handler treats as a request
			// to delete any existing secret.
			string secretValue = prop.ConfiguredValue?.ToString() ?? string.Empty;
			currentConfiguration.TryGetValue(metadata.Property, out object? existingKey);

			string? existingKeyValue = existingKey != null ? existingKey.ToString() : null;

			var secretKey = await serviceProvider.SendCommandAsync<UpsertResourceSecretCommand, Guid?>(new UpsertResourceSecretCommand(
				command.Context,
				secretValue,
				string.IsNullOrEmpty(existingKeyValue) ? null : new Guid(existingKeyValue.ToString()!)), cancellationToken);

			// The spec now holds the returned key: the existing key on update, a new one on first
			// set, or null after a delete.
			currentConfiguration[metadata.Property] = secretKey?.ToString();

			// For example, a null key before and a new key after counts as a change, while the
			// same key before and after does not, even though the secret value was rewritten.
			bool isSecretUpdated = string.Compare(
				existingKeyValue?.ToString(),
				secretKey?.ToString(),
				StringComparison.OrdinalIgnoreCase) != 0;
			updated = updated || isSecretUpdated;
		}

		void ValidateResourceNameProperty(ResourceDefinition resource, object name, UiPath.Solutions.Core.Abstractions.ResourcePropertyMetadata metadata)
		{
			string? newName = name?.ToString();
			if (!metadata.IsNameProperty() || string.IsNullOrWhiteSpace(newName) || resource.Name == newName)
			{
				// if we change anything else instead of the name, or the name of our resource, we do not need to verify for duplicates
				return;
			}

			// Kind and name are both compared ignoring case.
			var sameResources = solutionDefinition.Resources
				.Where((x) => string.Equals(x.Kind, resource.Kind, StringComparison.OrdinalIgnoreCase) &&
					string.Equals(x.Name, newName, StringComparison.OrdinalIgnoreCase));

			if (sameResources.Any())
			{
				// The error is added to the shared list instead of being thrown, so it is reported
				// together with the other property failures.
				errors.Add(UiPath.Solutions.Core.Validation.Failure("name", "2004", Localization.LocalizableMessage.Create("Resources_DuplicateResourceName").ToString()));
				return;
			}

			// Both the resource name and its spec entry are set, so the two stay the same.
			resource.Name = newName;

			resource.Spec[metadata.Property] = newName;
			updated = true;
		}
	}
}
