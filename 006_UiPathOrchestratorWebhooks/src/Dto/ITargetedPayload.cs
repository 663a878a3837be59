/*
 * Payload that names the single webhook it is aimed at.
 */
namespace UiPath.Orchestrator.Webhooks.Dto
{
    public interface ITargetedPayload
    {
        IWebhook Target { get; }
    }
}
