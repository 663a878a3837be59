/*
 * Stores, replaces or deletes a resource secret through the secrets provider and returns the key
 * that the spec should keep. A non-empty value is upserted under the existing key or a new GUID,
 * and an empty value with an existing key deletes that secret and returns null.
 */
using System.Threading.Tasks;
using UiPath.ResourceBuilder.Commands;
using UiPath.ResourceBuilder.ExternalProviders;
using UiPath.Solutions.Core.Abstractions.Mediator;

namespace UiPath.ResourceBuilder.Handlers.Resources;
public class UpsertResourceSecretCommandHandler(ISecretsProvider secretsProvider)
	: ICommandHandler<UpsertResourceSecretCommand, Guid?>
{
	public async Task<Guid?> HandleAsync(UpsertResourceSecretCommand command, CancellationToken cancellationToken = default)
	{
		bool addOrUpdateSecret = command.SecretValue != null && !string.IsNullOrEmpty(command.SecretValue.ToString());
		bool deleteSecretIsRequested = command.ExistingSecretKey is not null && !string.IsNullOrEmpty(command.ExistingSecretKey.ToString());

		if (!addOrUpdateSecret && !deleteSecretIsRequested)
		{
			return null;
		}

		Guid? secretKey = null;
		if (addOrUpdateSecret)
		{
			// Reusing the existing key leaves the spec's reference unchanged on update.
			secretKey = command.ExistingSecretKey ?? Guid.NewGuid();
			await secretsProvider.UpsertSecretAsync(secretKey.Value.ToString(), command.SecretValue!.ToString()!, cancellationToken);
		}
		else if (command.ExistingSecretKey is not null)
		{
			await secretsProvider.DeleteSecretAsync(command.ExistingSecretKey.Value.ToString(), cancellationToken);
		}

		return secretKey;
	}
}
