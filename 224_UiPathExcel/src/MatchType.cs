/*
 * The members carry MATCH's numeric match types and are stored by value, not by declaration order,
 * so default(MatchType) is ExactlyEqual (0) and not the first-listed member.
 */
using UiPath.Excel.Localization;
using UiPath.Excel.Properties;

namespace UiPath.Excel
{
    public enum MatchType
    {
        [LocalizedDisplayName(nameof(Resources.MatchFunction_LargestValueLessOrEqual))]
        LargestValueLessOrEqual = 1, // 1 is the default value for xlLookUpValues

        [LocalizedDisplayName(nameof(Resources.MatchFunction_ExactlyEqual))]
        ExactlyEqual = 0,

        [LocalizedDisplayName(nameof(Resources.MatchFunction_SmallestValueGreaterOrEqual))]
        SmallestValueGreaterOrEqual = -1
    }
}
