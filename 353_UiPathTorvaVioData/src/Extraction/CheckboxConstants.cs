/*
 * Holds the unchecked and checked ballot box characters used for checkboxes.
 */
namespace UiPath.TorvaVio.Data.Extraction
{
    internal static class CheckboxConstants
    {
        public const char CheckboxUnchecked = '\u2610';
        public const char CheckboxChecked = '\u2612';
    }
}
