using UiPath.Excel.Localization;
using UiPath.Excel.Properties;

namespace UiPath.Excel.Contract
{
    /// <summary>
    /// Where a search looks; None is the default, for replacing, which only looks in values.
    /// </summary>
    public enum LookInOptions
    {
        None,
#pragma warning disable CA1712 // remove the enum name before each member
        [LocalizedDisplayName(nameof(Resources.FindReplace_LookInOptions_Values))]
        Values,
        [LocalizedDisplayName(nameof(Resources.FindReplace_LookInOptions_Formulas))]
        Formulas
#pragma warning restore CA1712
    }
}
