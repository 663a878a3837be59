/*
 * Holds the text written for boolean true and false values.
 */
namespace UiPath.TorvaVio.Data.Extraction
{
    internal static class ConstantValues
    {
        internal const string BooleanTrueValue = "Yes";
        internal const string BooleanFalseValue = "No";
    }
}
