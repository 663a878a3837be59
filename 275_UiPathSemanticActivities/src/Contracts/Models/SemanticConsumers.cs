/*
 * Names three consumers as public string constants, usable wherever compile-time constants are
 * required.
 */
namespace UiPath.Semantic.Activities.Contracts.Models
{
    public static class SemanticConsumers
    {
        public const string ClipboardAI = "CLIPBOARD-AI";
        public const string Jarvis = "JARVIS";
        public const string Wingman = "WINGMAN";
    }
}
