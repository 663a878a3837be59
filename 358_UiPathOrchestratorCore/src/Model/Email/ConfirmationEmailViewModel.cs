/*
 * Carries the name and link used as the model for a confirmation email.
 */
namespace UiPath.Orchestrator.Core.Model.Email
{
    public class ConfirmationEmailViewModel
    {
        public string Name { get; set; }
        public string Url { get; set; }
    }
}
