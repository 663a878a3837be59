extern alias P084;

using System;
using System.Globalization;
using P084::UiPath.Semantic.Activities.Models;
using P084::UiPath.Semantic.Activities.Services;
using Xunit;

namespace Enterprise.Tests.P275
{
    /// <summary>Dates copied between forms: the target's date format found from a pattern or a sample value, the source's date read, and written in the target's format.</summary>
    public class DateTimeHelperTests
    {
        [Fact]
        public void Dates_AreReadFromTheSourceAndWrittenInTheTargetsFormat()
        {
            Assert.True(DateTimeHelper.TryGetFormat("mm/dd/yyyy", false, out var target));
            Assert.Equal("MM/dd/yyyy", target.Format);

            Assert.True(DateTimeHelper.TryGetDateTimeFromDateString("2024-03-15", null, out var date));
            Assert.Equal(new DateTime(2024, 3, 15), date.Date);

            Assert.True(DateTimeHelper.TryGetDateStringFromDateTime(date, target, out var written));
            Assert.Equal("03/15/2024", written);
        }

        [Fact]
        public void Dates_WhoseFormatIsAmbiguousFollowTheFallbackFormatAndBlankOrInvalidOnesFail()
        {
            var dayFirst = new SemaDateTimeFormatInfo("dd/MM/yyyy", CultureInfo.InvariantCulture.DateTimeFormat);

            Assert.True(DateTimeHelper.TryGetDateTimeFromDateString("03/04/2024", dayFirst, out var date));
            Assert.Equal(new DateTime(2024, 4, 3), date.Date);
            Assert.False(DateTimeHelper.TryGetDateTimeFromDateString(" ", dayFirst, out _));
            Assert.False(DateTimeHelper.TryGetDateTimeFromDateString("not a date", null, out _));
            Assert.False(DateTimeHelper.TryGetDateStringFromDateTime(date, null, out var none));
            Assert.Null(none);
            Assert.Equal("MM/dd/yyyy hh:mm", DateTimeHelper.ExpandFormat("M/d/yyyy h:m"));
        }
    }
}
