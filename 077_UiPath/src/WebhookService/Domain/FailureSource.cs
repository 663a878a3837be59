/*
 * Names the two stages a failure can come from.
 */
namespace WebhookService.Domain;

public enum FailureSource
{
    Validation = 0,
    Processing = 1
}
