/*
 * Text literals for checked and unchecked states, shared as constants.
 */
namespace UiPath.Semantic.Activities.Services
{
    internal static class DriverText
    {
        public const string Checked = "checked";
        public const string Unchecked = "unchecked";
    }
}
