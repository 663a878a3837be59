extern alias P084;

using System;
using System.Globalization;
using System.Linq;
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

        [Fact]
        public void Dates_WithGermanNamesAreReadAfterOneWithEnglishNames()
        {
            Assert.Equal(new[] { "2024-03-15", "2024-03-15" }, ReadOnGermanMachine("March 15, 2024", "15 März 2024"));
        }

        [Fact]
        public void Dates_InTheGermanPatternsAreReadAfterOneInTheInvariantPatterns()
        {
            Assert.Equal(new[] { "2024-03-15", "2024-03-15" }, ReadOnGermanMachine("Friday, 15 March 2024 10:30", "Freitag, 15. März 2024"));
        }

        /// <summary>Reads the values in turn in a new domain, so the machine culture and the helper's caches start afresh.</summary>
        private static string[] ReadOnGermanMachine(params string[] values)
        {
            var domain = AppDomain.CreateDomain("p275-dates", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.SetData("values", values);
                domain.DoCallBack(ReadDates);
                return (string[])domain.GetData("dates");
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        private static void ReadDates()
        {
            var domain = AppDomain.CurrentDomain;
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                domain.SetData("dates", ((string[])domain.GetData("values"))
                    .Select(v => DateTimeHelper.TryGetDateTimeFromDateString(v, null, out var date) ? date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : v)
                    .ToArray());
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
