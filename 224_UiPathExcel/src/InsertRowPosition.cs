/*
 * The three insert positions are numbered from 1, so default(InsertRowPosition), which is 0,
 * matches no member.
 */
using UiPath.Excel.Localization;

namespace UiPath.Excel
{
    public enum InsertRowPosition
    {
        [LocalizedDisplayName("InsertRowPosition_Start")]
        Start = 1,

        [LocalizedDisplayName("InsertRowPosition_End")]
        End = 2,

        [LocalizedDisplayName("InsertRowPosition_Specific")]
        Specific = 3
    }
}
