/*
 * Accepts registrations of external tool sessions.
 */
namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.Services
{
    public interface IExternalToolLifecycleManager
    {
        void RegisterSession(ExternalToolSession session);
    }
}
