/*
 * Replacement text for masked values: three asterisks.
 */
namespace UiPath.TestManagementHub.Common;

public static class MaskingConstants
{
    public const string MaskedValue = "***";
}
