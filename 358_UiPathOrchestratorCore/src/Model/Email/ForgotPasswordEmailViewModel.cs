/*
 * Carries the name and link used as the model for a forgot-password email.
 */
namespace UiPath.Orchestrator.Core.Model.Email
{
    public class ForgotPasswordEmailViewModel
    {
        public string Name { get; set; }
        public string Url { get; set; }
    }
}
