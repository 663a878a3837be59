/*
 * Carries email-confirmation input: optional user id, code and language.
 */
namespace UiPath.Orchestrator.Models.Account
{
    public class ConfirmEmailViewModel
    {
        public long? UserId { get; set; }
        public string Code { get; set; }
        public string Lang { get; set; }
    }
}
