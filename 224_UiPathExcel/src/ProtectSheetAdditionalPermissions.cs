/*
 * Flags for extra permissions kept on a protected sheet, each a distinct bit from 1 << 0 to 1 <<
 * 12, so any set can be combined with |. For example, AllowDeletingRows | AllowSorting is 2 | 2048
 * = 2050, and None, with value 0, means no extra permission.
 */
using System;
using UiPath.Excel.Localization;
using UiPath.Excel.Properties;

namespace UiPath.Excel
{
    /// <summary>
    /// Flags makes ToString list combined names, so 2050 prints as "AllowDeletingRows,
    /// AllowSorting" instead of a bare number.
    /// </summary>
    [Flags]
    public enum ProtectSheetAdditionalPermissions
    {
        /// <summary>
        /// None carries no display name attribute, unlike every other member.
        /// </summary>
        None = 0,
        [LocalizedDisplayName(nameof(Resources.ProtectSheet_AllowDeletingColumns))]
        AllowDeletingColumns = 1 << 0,

        [LocalizedDisplayName(nameof(Resources.ProtectSheet_AllowDeletingRows))]
        AllowDeletingRows = 1 << 1,

        [LocalizedDisplayName(nameof(Resources.ProtectSheet_DrawingObjects))]
        DrawingObjects = 1 << 2,

        [LocalizedDisplayName(nameof(Resources.ProtectSheet_Scenarios))]
        Scenarios = 1 << 3,

        [LocalizedDisplayName(nameof(Resources.ProtectSheet_AllowFiltering))]
        AllowFiltering = 1 << 4,

        [LocalizedDisplayName(nameof(Resources.ProtectSheet_AllowFormattingCells))]
        AllowFormattingCells = 1 << 5,

        [LocalizedDisplayName(nameof(Resources.ProtectSheet_AllowFormattingColumns))]
        AllowFormattingColumns = 1 << 6,

        [LocalizedDisplayName(nameof(Resources.ProtectSheet_AllowFormattingRows))]
        AllowFormattingRows = 1 << 7,

        [LocalizedDisplayName(nameof(Resources.ProtectSheet_AllowInsertingColumns))]
        AllowInsertingColumns = 1 << 8,

        [LocalizedDisplayName(nameof(Resources.ProtectSheet_AllowInsertingHyperlinks))]
        AllowInsertingHyperlinks = 1 << 9,

        [LocalizedDisplayName(nameof(Resources.ProtectSheet_AllowInsertingRows))]
        AllowInsertingRows = 1 << 10,

        [LocalizedDisplayName(nameof(Resources.ProtectSheet_AllowSorting))]
        AllowSorting = 1 << 11,

        [LocalizedDisplayName(nameof(Resources.ProtectSheet_AllowUsingPivotTables))]
        AllowUsingPivotTables = 1 << 12,
    }
}
