using System;
using System.Activities;
using System.Activities.DesignViewModels;
using System.Activities.Expressions;
using Microsoft.VisualBasic.Activities;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Activities.System.Date;
using UiPath.Activities.System.Properties;
using UiPath.Activities.System.Text;
using UiPath.Activities.System.ViewModels.ViewModels;
using UiPath.Activities.System.Workflow.ViewModels;
using UiPath.Core.Activities.DateTimeUtilities;
using Xunit;

namespace Enterprise.Tests.P071
{
    public class TextAndDatePreviewTests
    {
        private sealed class NoServices : IDesignServices
        {
            public T GetService<T>() => default;
        }

        private static async Task<T> Open<T>(Func<IDesignServices, T> create, params (string Name, object Value)[] values) where T : DesignPropertiesViewModel
        {
            var vm = create(new NoServices());
            await vm.InitializeAsync(values.Select(v => new DisplayPropertyValue(v.Name, v.Value)));
            return vm;
        }

        private static string Preview(DesignPropertiesViewModel vm) => (string)vm.Properties.Single(p => p.Name == "Preview").Value;

        private static readonly DateTime March5 = new DateTime(2025, 3, 5, 10, 30, 15); // a Wednesday

        [Fact]
        public async Task Text_activities_preview_their_result()
        {
            var changeCase = await Open(s => new ChangeCaseViewModel(s), ("Source", new InArgument<string>("hello world")), ("ChangeCaseOptions", ChangeCaseOptions.UpperCase));
            Assert.Equal("HELLO WORLD", Preview(changeCase));

            var replace = await Open(s => new FindAndReplaceViewModel(s), ("Source", new InArgument<string>("a-b-A")),
                ("ValueToFind", new InArgument<string>("a")), ("ReplaceWith", new InArgument<string>("x")), ("MatchCase", false));
            Assert.Equal("x-b-x", Preview(replace));

            var split = await Open(s => new SplitTextViewModel(s), ("Source", new InArgument<string>("a,b,c")), ("Separator", new InArgument<string>(",")));
            Assert.Equal(SeparatorOptions.Comma, split.SeparatorKey.Value);
            Assert.Equal(string.Join(Environment.NewLine, "a", "b", "c"), Preview(split));

            var combine = await Open(s => new CombineTextViewModel(s), ("Source", new InArgument<IEnumerable<string>>(new[] { "a", "b" })), ("Separator", new InArgument<string>(" + ")));
            Assert.Equal(SeparatorOptions.UserSpecified, combine.SeparatorKey.Value);
            Assert.Equal("a + b", Preview(combine));
        }

        [Fact]
        public async Task Extract_text_previews_each_option_and_shows_only_its_fields()
        {
            var between = await Open(s => new ExtractTextViewModel(s), ("Source", new InArgument<string>("[x] and [Y] and [x]")), ("ExtractOptions", TextExtractOptions.BetweenStrings),
                ("StartingText", new InArgument<string>("[")), ("EndingText", new InArgument<string>("]")), ("IgnoreDuplicates", true));
            Assert.Equal(string.Join(Environment.NewLine, "x", "Y"), Preview(between));
            Assert.True(between.StartingText.IsVisible);
            Assert.False(between.ExtractBaseURLOnly.IsVisible);

            var urls = await Open(s => new ExtractTextViewModel(s), ("Source", new InArgument<string>("see https://example.test/a/b?x=1, then www.other.test/page.")),
                ("ExtractOptions", TextExtractOptions.URLs), ("ExtractBaseURLOnly", true));
            Assert.Equal(string.Join(Environment.NewLine, "https://example.test", "www.other.test"), Preview(urls));
            Assert.False(urls.StartingText.IsVisible);
            Assert.Equal(UiPath_System_Activities.ExtractText_URLs_ResultsDisplayName, urls.Results.DisplayName);

            var emails = await Open(s => new ExtractTextViewModel(s), ("Source", new InArgument<string>("ann@a.test; bob@b.test; ann@a.test")), ("ExtractOptions", TextExtractOptions.Email));
            Assert.Equal(3, Preview(emails).Split(Environment.NewLine).Length);

            var html = await Open(s => new ExtractTextViewModel(s), ("Source", new InArgument<string>("<p>Fish &amp; chips</p><script>x()</script><div>Tea</div>")),
                ("ExtractOptions", TextExtractOptions.RegularExpression));
            Assert.Equal(string.Join(Environment.NewLine, "Fish & chips", "Tea"), Preview(html));
        }

        [Fact]
        public async Task Date_activities_preview_their_result()
        {
            var culture = CultureInfo.InvariantCulture;
            var format = await Open(s => new FormatDateAsTextViewModel(s), ("Source", new InArgument<DateTime>(March5)), ("Format", new InArgument<string>("yyyy-MM-dd HH:mm")), ("LocalizationCode", culture));
            Assert.Equal("2025-03-05 10:30", Preview(format));

            var add = await Open(s => new AddOrSubtractFromDateViewModel(s), ("Source", new InArgument<DateTime>(March5)), ("SelectedOperation", AddOrSubtractFromDate.DateOperations.Subtract),
                ("UnitOfTime", UnitsOfTime.Months), ("AmountOfTime", new InArgument<int>(3)));
            Assert.Equal(new DateTime(2024, 12, 5, 10, 30, 15).ToString("F"), Preview(add));

            var next = await Open(s => new GetNextOrPreviousDateViewModel(s), ("Source", new InArgument<DateTime>(March5)), ("UnitOfTime", UnitsOfTime.DayOfTheWeek), ("DayOfWeekSelection", DayOfWeek.Monday));
            Assert.Equal(new DateTime(2025, 3, 10).ToString("F"), Preview(next));
            Assert.True(next.DayOfWeekSelection.IsVisible);

            var extract = await Open(s => new ExtractDateTimeViewModel(s), ("Source", new InArgument<string>("Due 05/03/2025 10:00, paid 06/03/2025 09:15.")),
                ("Format", new InArgument<string>("dd/MM/yyyy HH:mm")), ("LocalizationCode", culture));
            Assert.Equal(new DateTime(2025, 3, 5, 10, 0, 0).ToString("R", culture), Preview(extract));
            Assert.Equal(15, DateTimeFormatDataSourceBuilder.ConfigureFormatDataSource(culture).Data.Count);
        }

        [Fact]
        public async Task Preview_says_why_it_is_missing_and_shows_at_most_nine_results()
        {
            var expression = await Open(s => new ChangeCaseViewModel(s), ("Source", new InArgument<string>(new VisualBasicValue<string>("name.Trim()"))));
            Assert.Equal(UiPath_System_Activities.TextHandlingActivities_PreviewNotAvailableForExpressions, Preview(expression));

            var missing = await Open(s => new FindAndReplaceViewModel(s), ("Source", new InArgument<string>("abc")));
            Assert.Equal(UiPath_System_Activities.TextHandlingActivities_PreviewNotAvailableNoResults, Preview(missing));

            var noDate = await Open(s => new FormatDateAsTextViewModel(s), ("Format", new InArgument<string>("yyyy")));
            Assert.Equal(UiPath_System_Activities.TextHandlingActivities_PreviewNotAvailableNoResults, Preview(noDate));

            var many = await Open(s => new SplitTextViewModel(s), ("Source", new InArgument<string>("1 2 3 4 5 6 7 8 9 10 11 12")), ("Separator", new InArgument<string>(" ")));
            Assert.Equal(string.Join(Environment.NewLine, Enumerable.Range(1, 9)), Preview(many));
        }

        [Fact]
        public void Next_and_previous_dates_start_at_the_unit_boundary()
        {
            Assert.Equal(new DateTime(2025, 3, 3), GetNextOrPreviousDate.GetNextOrPreviousFromDate(March5, GetNextOrPreviousOperations.Previous, UnitsOfTime.DayOfTheWeek, DayOfWeek.Monday));
            Assert.Equal(new DateTime(2025, 2, 26), GetNextOrPreviousDate.GetNextOrPreviousFromDate(March5, GetNextOrPreviousOperations.Previous, UnitsOfTime.DayOfTheWeek, DayOfWeek.Wednesday));
            Assert.Equal(new DateTime(2025, 4, 1), GetNextOrPreviousDate.GetNextOrPreviousFromDate(March5, GetNextOrPreviousOperations.Next, UnitsOfTime.Quarters, default));
            Assert.Equal(new DateTime(2024, 1, 1), GetNextOrPreviousDate.GetNextOrPreviousFromDate(March5, GetNextOrPreviousOperations.Previous, UnitsOfTime.Years, default));
            Assert.Equal(new DateTime(2025, 3, 5, 11, 0, 0), GetNextOrPreviousDate.GetNextOrPreviousFromDate(March5, GetNextOrPreviousOperations.Next, UnitsOfTime.Hours, default));
        }

        [Fact]
        public void Separators_split_every_line_break_and_combine_by_name()
        {
            Assert.Equal(new[] { "a", "b", "c" }, SplitText.SplitTextBySeparator("a\r\nb\nc", "\n", SeparatorOptions.NewLine));
            Assert.Equal(new[] { "a", "b" }, SplitText.SplitTextBySeparator("a;b", "SemiColon", SeparatorOptions.SemiColon));
            Assert.Equal("a\tb", CombineText.CombineTextWithSeparator(new[] { "a", "b" }, "Tab", SeparatorOptions.Tab));
            Assert.Equal(new[] { "x", "y" }, ExtractText.ExtractTextOccurrences("<A>x</a><a>y</A>", "<a>", "</a>", false, false));
            Assert.Empty(ExtractText.ExtractTextOccurrences("<A>x</a>", "<a>", "</a>", false, true));
        }
    }
}
