/*
 * Gives a combo box only the start-of-text and end-of-text Position entries, using the same
 * deferred filter as the other enum lists.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.Shared;
namespace UiPath.Word.Activities.Design
{
    static class EnumsForPasteChartComboBox
    {
        public static readonly IEnumerable<LocalizedEnum> PositionStartAndEndOnly
            = LocalizedEnum<Position>.GetLocalizedValues()
                .Where(le => (Position)le.Value == Position.StartOfText
                    || (Position)le.Value == Position.EndOfText);
    }
}
