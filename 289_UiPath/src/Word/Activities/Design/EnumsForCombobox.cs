/*
 * Holds filtered lists of localized Position and Occurrence values for designer combo boxes, so
 * each box offers only the entries that fit it. Each list starts from the full localized set of
 * its enum. The Where filter is deferred, so it runs again each time a box enumerates the list.
 */
using System.Collections.Generic;
using UiPath.Word.Properties;
using UiPath.Shared;
using System.Linq;

namespace UiPath.Word.Activities.Design
{
    static class EnumsForCombobox
    {
        /// <summary>
        /// Keeps the three placements that need found text, dropping every other Position value.
        /// </summary>
        public static readonly IEnumerable<LocalizedEnum> PositionBeforeAfterReplaceOnly
            = LocalizedEnum<Position>.GetLocalizedValues()
                .Where(le => (Position) le.Value == Position.BeforeText
                             || (Position) le.Value == Position.AfterText
                             || (Position) le.Value == Position.ReplaceText);

        public static readonly IEnumerable<LocalizedEnum> PositionStartAndEndOnly
            = LocalizedEnum<Position>.GetLocalizedValues()
                .Where(le => (Position)le.Value == Position.StartOfText
                    || (Position)le.Value == Position.EndOfText);

        /// <summary>
        /// Leaves a one-item list, so a box bound to it has no occurrence to choose but All.
        /// </summary>
        public static readonly IEnumerable<LocalizedEnum> OccurrenceAllOnly
            = LocalizedEnum<Occurrence>.GetLocalizedValues()
                .Where(le => (Occurrence) le.Value == Occurrence.All);

        /// <summary>
        /// Unfiltered, for boxes where every Occurrence value is allowed.
        /// </summary>
        public static readonly IEnumerable<LocalizedEnum> OccurrenceValues
            = LocalizedEnum<Occurrence>.GetLocalizedValues();
    }
}
