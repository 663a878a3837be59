/*
 * Empty ABP EventData subtype that carries no fields of its own.
 */
namespace UiPath.Orchestrator.Webhooks;

internal sealed class WebhookEventData : Abp.Events.Bus.EventData
{
}
