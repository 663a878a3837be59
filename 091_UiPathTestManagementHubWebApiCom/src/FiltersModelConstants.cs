/*
 * Holds the upper limit on how many labels a filter allows.
 */
namespace UiPath.TestManagementHub.WebApiCommon;

public static class FiltersModelConstants
{
    public const int MaxNumberOfLabelsAllowed = 10;
}
