/*
 * Builds the designer view model for a time trigger activity. When the model initializes, it
 * fetches the time zone list from Orchestrator and sets up a widget or data source for each
 * schedule field. After that, three rules keep the model item in sync. A rule tied to Frequency
 * shows, requires or clears each field group; a rule registered to run on every update rebuilds
 * the cron expression from those fields and writes it to the model item; a rule tied to TimeZone
 * writes the chosen zone back. The same rule-name constants link each rule in InitializeRules to
 * its trigger in ManualRegisterDependencies.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using UiPath.Orchestrator.Client.Models;
using UiPath.Shared.Orchestrator;
using UiPath.Activities.Api.Base;
using System.Activities.DesignViewModels;
using System.Activities.ViewModels.Interfaces;
using System.Activities.ViewModels;
using UiPath.Activities.System.Workflow.ViewModels;
using UiPath.Core.Activities.Utilities;
using Resources = UiPath.Activities.System.Properties.UiPath_System_Activities;

namespace UiPath.Core.Activities
{
    [ExcludeFromCodeCoverage]
    public class TimeTriggerViewModel : DesignPropertiesViewModel
    {
        /// <summary>
        /// Sentinel id offered in the time zone picker. UpdateTimeZone stores it on the model item
        /// as null, and InitializeModelAsync turns a stored null back into this id, so a persisted
        /// null and this entry mean the same thing.
        /// </summary>
        public const string TenantTimeZoneId = "USE_TENANT_TIMEZONE";

        // If the tenant timezone is modified, this should also be updated
        private static readonly NameValueDto _tenantTimeZone = new NameValueDto(Resources.Activity_TimeTrigger_TimeZone_UseTenantTimezone, TenantTimeZoneId);

        /// <summary>
        /// These names are the only link between a rule body registered in InitializeRules and the
        /// dependency registered in ManualRegisterDependencies, so both places must use the same
        /// constant.
        /// </summary>
        private const string VisibilityFromTimeFrequencyRuleName = "VisibleTimeFrequency";
        private const string GenerateCronExpressionRuleName = "GenerateCronExpression";
        private const string UpdateTimeZoneRuleName = "UpdateTimeZone";

        /// <summary>
        /// Obtained once in the constructor; CreateClient uses it both to look up the Orchestrator
        /// resource URL and to build the request's access provider.
        /// </summary>
        private readonly IAccessProvider _tokenProvider;

        /// <summary>
        /// Marked as not mapped, so its value is moved by hand: it is read from the model item in
        /// InitializeModelAsync and written back by UpdateTimeZone.
        /// </summary>
        [NotMappedProperty]
        public DesignProperty<string?> TimeZone { get; set; } = default!;

        /// <summary>
        /// Its value decides which field groups the visibility rule shows and which generator
        /// GenerateCronExpression runs.
        /// </summary>
        public DesignProperty<TimeTrigger.TimeFrequency> Frequency { get; set; } = default!;

        public DesignProperty<int?> MinuteByMinuteRepeat { get; set; } = default!;

        public DesignProperty<int?> HourlyRepeat { get; set; } = default!;

        public DesignProperty<int?> HourlyStartingMinutes { get; set; } = default!;

        public DesignProperty<int?> DailyRepeat { get; set; } = default!;

        public DesignProperty<DateTime?> DailyStartingTime { get; set; } = default!;

        public DesignProperty<List<DayOfWeek>> WeeklyDaysToRunOn { get; set; } = default!;

        public DesignProperty<DateTime?> WeeklyStartingTime { get; set; } = default!;

        public DesignProperty<int?> MonthlyRepeat { get; set; } = default!;

        public DesignProperty<List<DayOfWeek>> MonthlyDaysToRunOn { get; set; } = default!;

        public DesignProperty<DateTime?> MonthlyStartingTime { get; set; } = default!;

        /// <summary>
        /// This property is shown and required only for the CronExpression frequency; for the other
        /// frequencies the generated text goes straight to the model item's CronExpression property
        /// through SetCronExpression.
        /// </summary>
        public DesignProperty<string?> CronExpression { get; set; } = default!;

        public DesignOutArgument<CurrentJobInfo> Result { get; set; } = default!;

        public TimeTriggerViewModel(IDesignServices services)
            : base(services)
        {
            _tokenProvider = Services.GetService<IAccessProvider>();
        }

        protected override async ValueTask InitializeModelAsync()
        {
            await base.InitializeModelAsync();

            // The as cast yields null both for a missing value and for a non-string value, and the
            // next line then falls back to the tenant sentinel.
            TimeZone.Value = ModelItem.Properties["TimeZone"].ComputedValue as string;
            TimeZone.Value ??= TenantTimeZoneId;

            // This is a network call made during initialization; if it throws, the exception
            // leaves InitializeModelAsync and none of the widget setup below runs.
            var timeZones = await GetTimeZonesAsync();
            // Set DataSource
            TimeZone.SupportsDynamicDataSourceQuery = true;
            TimeZone.RegisterService<IDynamicDataSourceBuilder>(new TimeTriggerTimeZoneDataSourceBuilder(timeZones));
            // Autocomplete widget whose SupportOnlyDataSourceValues metadata is the string "True",
            // produced by true.ToString().
            TimeZone.Widget = new DefaultWidget
            {
                Type = ViewModelWidgetType.AutoComplete,
                Metadata = new Dictionary<string, string>
                {
                    { WellKnownWidgetMetadataKeys.SupportOnlyDataSourceValues, true.ToString() },
                },
            };

            // Ids are the enum member names and labels come from GetFrequencyTranslation; the data
            // list comes from GetTimeFrequencies, which leaves out SpecificDays.
            Frequency.ConfigureDataSource(builder => builder
                .WithId(s => s.ToString())
                .WithLabel(s => GetFrequencyTranslation(s)))
                .Data = GetTimeFrequencies();

            // Bounds: the minute repeat runs from 1 to 59, the hourly repeat from 1 to 23 and the
            // starting minute from 0 to 59.
            MinuteByMinuteRepeat.Widget = CreateIntegerPlainNumberWidget(1, 59);

            HourlyRepeat.Widget = CreateIntegerPlainNumberWidget(1, 23);
            HourlyStartingMinutes.Widget = CreateIntegerPlainNumberWidget(0, 59);

            // Only a lower bound of 1 is set here, so the widget gets no Max metadata and the
            // daily repeat has no upper limit.
            DailyRepeat.Widget = CreateIntegerPlainNumberWidget(1);
            DailyStartingTime.Widget = new DefaultWidget { Type = ViewModelWidgetType.Time };

            // Multi-select source: the selected items are copied into a new List<DayOfWeek>, and a
            // stored list is handed back unchanged as the selection. The options appear Monday
            // through Sunday, in the order GetDaysOfWeek returns.
            WeeklyDaysToRunOn.DataSource = DataSourceBuilder<DayOfWeek>
                .WithId(d => d.ToString())
                .WithLabel(d => GetWeekDayTranslation(d))
                .WithMultipleSelection(
                    items => new List<DayOfWeek>(items),
                    value => value)
                .WithData(GetDaysOfWeek())
                .Build();
            WeeklyDaysToRunOn.Widget = new DefaultWidget { Type = ViewModelWidgetType.MultiSelect };
            WeeklyStartingTime.Widget = new DefaultWidget { Type = ViewModelWidgetType.Time };

            // The monthly repeat is limited to 1 through 12, and its day picker below is built the
            // same way as the weekly one.
            MonthlyRepeat.Widget = CreateIntegerPlainNumberWidget(1, 12);
            MonthlyDaysToRunOn.DataSource = DataSourceBuilder<DayOfWeek>
                .WithId(d => d.ToString())
                .WithLabel(d => GetWeekDayTranslation(d))
                .WithMultipleSelection(
                    items => new List<DayOfWeek>(items),
                    value => value)
                .WithData(GetDaysOfWeek())
                .Build();
            MonthlyDaysToRunOn.Widget = new DefaultWidget { Type = ViewModelWidgetType.MultiSelect };
            MonthlyStartingTime.Widget = new DefaultWidget { Type = ViewModelWidgetType.Time };
        }

        protected override void ManualRegisterDependencies()
        {
            base.ManualRegisterDependencies();
            // Frequency changes drive visibility, TimeZone changes drive UpdateTimeZone, and cron
            // generation is registered to run on every update whichever property changed.
            RegisterDependency(Frequency, nameof(Frequency.Value), VisibilityFromTimeFrequencyRuleName);
            RegisterDependency(TimeZone, nameof(TimeZone.Value), UpdateTimeZoneRuleName);
            RegisterDependencyAlwaysUpdate(GenerateCronExpressionRuleName);
        }

        protected override void InitializeRules()
        {
            base.InitializeRules();

            // Each Setup method compares Frequency.Value with its own frequency only. Running all
            // six hides and clears every group except the selected one.
            Rule(VisibilityFromTimeFrequencyRuleName, () =>
            {
                SetupMinuteByMinuteRules();
                SetupHourlyRules();
                SetupDailyRules();
                SetupWeeklyRules();
                SetupMonthlyRules();
                // This also clears CronExpression whenever another frequency is picked.
                SetupCronExpressionRules();
            });

            Rule(GenerateCronExpressionRuleName, GenerateCronExpression);
            Rule(UpdateTimeZoneRuleName, UpdateTimeZone);
        }

        /// <summary>
        /// Union yields the first sequence before the second, so the tenant entry always comes
        /// first. Union also drops any later item equal to one already yielded, under
        /// NameValueDto's equality.
        /// </summary>
        private async Task<ImmutableArray<NameValueDto>> GetTimeZonesAsync()
        {
            var client = await CreateClient();
            var result = await client.Settings.GetTimezonesWithHttpMessagesAsync();
            var timezones = new[] { _tenantTimeZone }.Union(result.Body.Items);
            return timezones.ToImmutableArray();
        }

        /// <summary>
        /// A new client is built on each call, and the only caller is GetTimeZonesAsync during
        /// initialization.
        /// </summary>
        private async Task<OrchestratorActivitiesClient> CreateClient()
        {
            var resource = await _tokenProvider.GetResourceUrl(OrchestratorConstants.OrchestratorScopeName);
            var requestContext = new OrchestratorRequestContext
            {
                AccessProvider = new AccessProviderFactory().CreateAccessProvider(_tokenProvider),
            };
            HttpClient httpClient = HttpClientFactory.Create(OrchestratorConstants.DefaultOrchestratorTimeout, requestContext);
            return new OrchestratorActivitiesClient(new Uri(resource), httpClient);
        }

        /// <summary>
        /// Any enum value without an arm throws NotImplementedException. A new TimeFrequency member
        /// therefore needs an arm here before the frequency data source can label it.
        /// </summary>
        private static string GetFrequencyTranslation(TimeTrigger.TimeFrequency frequency)
        {
            return frequency switch
            {
                TimeTrigger.TimeFrequency.MinuteByMinute => Resources.Activity_TimeTrigger_Frequency_MinuteByMinute,
                TimeTrigger.TimeFrequency.Hourly => Resources.Activity_TimeTrigger_Frequency_Hourly,
                TimeTrigger.TimeFrequency.Daily => Resources.Activity_TimeTrigger_Frequency_Daily,
                TimeTrigger.TimeFrequency.Weekly => Resources.Activity_TimeTrigger_Frequency_Weekly,
                TimeTrigger.TimeFrequency.Monthly => Resources.Activity_TimeTrigger_Frequency_Monthly,
                TimeTrigger.TimeFrequency.CronExpression => Resources.Activity_TimeTrigger_Frequency_CronExpression,
                TimeTrigger.TimeFrequency.SpecificDays => Resources.Activity_TimeTrigger_Frequency_SpecificDays,
                _ => throw new NotImplementedException(),
            };
        }

        /// <summary>
        /// Enum.GetValues returns members in value order. Removing SpecificDays keeps the picker
        /// from offering it, although GetFrequencyTranslation can still label it.
        /// </summary>
        private static IReadOnlyList<TimeTrigger.TimeFrequency> GetTimeFrequencies()
        {
            var timeFrequencies = Enum.GetValues(typeof(TimeTrigger.TimeFrequency)).Cast<TimeTrigger.TimeFrequency>().ToList();
            // Ignore special time frequency
            timeFrequencies.RemoveAll(tf => tf == TimeTrigger.TimeFrequency.SpecificDays);
            return timeFrequencies;
        }

        /// <summary>
        /// Example: CreateIntegerPlainNumberWidget(1, 23) gives Min "1", Step "1" and Max "23".
        /// With max left null, no Max key is added.
        /// </summary>
        private static IWidget CreateIntegerPlainNumberWidget(int min, int? max = null)
        {
            var widget = new DefaultWidget
            {
                Type = ViewModelWidgetType.PlainNumber,
                Metadata = new Dictionary<string, string>
                {
                    { WellKnownWidgetMetadataKeys.Min, min.ToString() },
                    { WellKnownWidgetMetadataKeys.Step, 1.ToString() },
                },
            };
            if (max.HasValue)
            {
                widget.Metadata.Add(WellKnownWidgetMetadataKeys.Max, max.Value.ToString());
            }
            return widget;
        }

        /// <summary>
        /// Like GetFrequencyTranslation, an unmatched value throws. Every DayOfWeek member has an
        /// arm, so only an out-of-range cast value would reach the throw.
        /// </summary>
        private static string GetWeekDayTranslation(DayOfWeek day)
        {
            return day switch
            {
                DayOfWeek.Monday => Resources.Activity_TimeTrigger_DayOfWeek_Monday_DisplayName,
                DayOfWeek.Tuesday => Resources.Activity_TimeTrigger_DayOfWeek_Tuesday_DisplayName,
                DayOfWeek.Wednesday => Resources.Activity_TimeTrigger_DayOfWeek_Wednesday_DisplayName,
                DayOfWeek.Thursday => Resources.Activity_TimeTrigger_DayOfWeek_Thursday_DisplayName,
                DayOfWeek.Friday => Resources.Activity_TimeTrigger_DayOfWeek_Friday_DisplayName,
                DayOfWeek.Saturday => Resources.Activity_TimeTrigger_DayOfWeek_Saturday_DisplayName,
                DayOfWeek.Sunday => Resources.Activity_TimeTrigger_DayOfWeek_Sunday_DisplayName,
                _ => throw new NotImplementedException(),
            };
        }

        /// <summary>
        /// DayOfWeek lists Sunday first (value 0). After the Remove and Add the list runs Monday
        /// through Saturday, then Sunday.
        /// </summary>
        private static IReadOnlyList<DayOfWeek> GetDaysOfWeek()
        {
            // Move Sunday to last position in accordance to cron expression values
            var daysOfWeek = Enum.GetValues(typeof(DayOfWeek)).Cast<DayOfWeek>().ToList();
            daysOfWeek.Remove(DayOfWeek.Sunday);
            daysOfWeek.Add(DayOfWeek.Sunday);
            return daysOfWeek;
        }

        /// <summary>
        /// Same pattern in every Setup method: visibility is true only for the matching frequency,
        /// required follows visibility, and a hidden field is set to null. For example, switching
        /// from Hourly to Daily nulls both hourly fields, so stale values never reach
        /// GenerateCronExpression.
        /// </summary>
        private void SetupMinuteByMinuteRules()
        {
            MinuteByMinuteRepeat.IsVisible = Frequency.Value == TimeTrigger.TimeFrequency.MinuteByMinute;
            MinuteByMinuteRepeat.IsRequired = MinuteByMinuteRepeat.IsVisible;
            MinuteByMinuteRepeat.Value = MinuteByMinuteRepeat.IsVisible ? MinuteByMinuteRepeat.Value : null;
        }

        private void SetupHourlyRules()
        {
            HourlyRepeat.IsVisible = Frequency.Value == TimeTrigger.TimeFrequency.Hourly;
            HourlyRepeat.IsRequired = HourlyRepeat.IsVisible;
            HourlyRepeat.Value = HourlyRepeat.IsVisible ? HourlyRepeat.Value : null;

            HourlyStartingMinutes.IsVisible = Frequency.Value == TimeTrigger.TimeFrequency.Hourly;
            HourlyStartingMinutes.IsRequired = HourlyStartingMinutes.IsVisible;
            HourlyStartingMinutes.Value = HourlyStartingMinutes.IsVisible ? HourlyStartingMinutes.Value : null;
        }

        private void SetupDailyRules()
        {
            DailyRepeat.IsVisible = Frequency.Value == TimeTrigger.TimeFrequency.Daily;
            DailyRepeat.IsRequired = DailyRepeat.IsVisible;
            DailyRepeat.Value = DailyRepeat.IsVisible ? DailyRepeat.Value : null;

            DailyStartingTime.IsVisible = Frequency.Value == TimeTrigger.TimeFrequency.Daily;
            DailyStartingTime.IsRequired = DailyStartingTime.IsVisible;
            DailyStartingTime.Value = DailyStartingTime.IsVisible ? DailyStartingTime.Value : null;
        }

        /// <summary>
        /// The weekly group has only a start time and a day list, with no repeat count.
        /// </summary>
        private void SetupWeeklyRules()
        {
            WeeklyStartingTime.IsVisible = Frequency.Value == TimeTrigger.TimeFrequency.Weekly;
            WeeklyStartingTime.IsRequired = WeeklyStartingTime.IsVisible;
            WeeklyStartingTime.Value = WeeklyStartingTime.IsVisible ? WeeklyStartingTime.Value : null;

            WeeklyDaysToRunOn.IsVisible = Frequency.Value == TimeTrigger.TimeFrequency.Weekly;
            WeeklyDaysToRunOn.IsRequired = WeeklyDaysToRunOn.IsVisible;
            WeeklyDaysToRunOn.Value = WeeklyDaysToRunOn.IsVisible ? WeeklyDaysToRunOn.Value : null;
        }

        private void SetupMonthlyRules()
        {
            MonthlyRepeat.IsVisible = Frequency.Value == TimeTrigger.TimeFrequency.Monthly;
            MonthlyRepeat.IsRequired = MonthlyRepeat.IsVisible;
            MonthlyRepeat.Value = MonthlyRepeat.IsVisible ? MonthlyRepeat.Value : null;

            MonthlyDaysToRunOn.IsVisible = Frequency.Value == TimeTrigger.TimeFrequency.Monthly;
            MonthlyDaysToRunOn.IsRequired = MonthlyDaysToRunOn.IsVisible;
            MonthlyDaysToRunOn.Value = MonthlyDaysToRunOn.IsVisible ? MonthlyDaysToRunOn.Value : null;

            MonthlyStartingTime.IsVisible = Frequency.Value == TimeTrigger.TimeFrequency.Monthly;
            MonthlyStartingTime.IsRequired = MonthlyStartingTime.IsVisible;
            MonthlyStartingTime.Value = MonthlyStartingTime.IsVisible ? MonthlyStartingTime.Value : null;
        }

        private void SetupCronExpressionRules()
        {
            CronExpression.IsVisible = Frequency.Value == TimeTrigger.TimeFrequency.CronExpression;
            CronExpression.IsRequired = CronExpression.IsVisible;
            CronExpression.Value = CronExpression.IsVisible ? CronExpression.Value : null;
        }

        /// <summary>
        /// This runs on every update, so each edit rebuilds the expression from scratch with a new
        /// builder. At most one branch can match, because Frequency holds a single value. If the
        /// current frequency's fields are incomplete, nothing is written and the model item keeps
        /// its previous CronExpression.
        /// </summary>
        private void GenerateCronExpression()
        {
            // A cron expression entered directly by the user is never overwritten here. For the
            // other frequencies the expression is rebuilt from the frequency fields each time.
            if (Frequency.Value is TimeTrigger.TimeFrequency.CronExpression)
            {
                return;
            }

            var expressionBuilder = CronExpressionBuilder.Create();

            // Minute By Minute
            if (Frequency.Value == TimeTrigger.TimeFrequency.MinuteByMinute
                && IsMinuteByMinuteValid())
            {
                GenerateMinuteByMinuteCronExpression(expressionBuilder);
            }

            // Hourly
            if (Frequency.Value == TimeTrigger.TimeFrequency.Hourly
                && IsHourlyValid())
            {
                GenerateHourlyCronExpression(expressionBuilder);
            }

            // Daily
            if (Frequency.Value == TimeTrigger.TimeFrequency.Daily
                && IsDailyValid())
            {
                GenerateDailyCronExpression(expressionBuilder);
            }

            // Weekly
            if (Frequency.Value == TimeTrigger.TimeFrequency.Weekly
               && IsWeeklyValid())
            {
                GenerateWeeklyCronExpression(expressionBuilder);
            }

            // Monthly
            if (Frequency.Value == TimeTrigger.TimeFrequency.Monthly
                && IsMonthlyValid())
            {
                GenerateMonthlyCronExpression(expressionBuilder);
            }
        }

        /// <summary>
        /// Each Is...Valid check guards the null-forgiving .Value reads in the matching generator.
        /// A generator must be called only after its check passes, or those reads throw.
        /// </summary>
        private bool IsMinuteByMinuteValid()
        {
            return MinuteByMinuteRepeat.Value != null;
        }

        private void GenerateMinuteByMinuteCronExpression(CronExpressionBuilder expressionBuilder)
        {
            var generatedExpression = expressionBuilder.WithEveryMinutes(MinuteByMinuteRepeat.Value!.Value).Build();
            SetCronExpression(generatedExpression);
        }

        private bool IsHourlyValid()
        {
            return HourlyRepeat.Value != null && HourlyStartingMinutes.Value != null;
        }

        private void GenerateHourlyCronExpression(CronExpressionBuilder expressionBuilder)
        {
            // Example: a starting minute of 15 and a repeat of 2 pass WithMinute(15) and then
            // WithEveryHours(2) to the builder.
            var generatedExpression = expressionBuilder.WithMinute(HourlyStartingMinutes.Value!.Value)
                .WithEveryHours(HourlyRepeat.Value!.Value).Build();
            SetCronExpression(generatedExpression);
        }

        private bool IsDailyValid()
        {
            return DailyRepeat.Value != null && DailyStartingTime.Value != null;
        }

        private void GenerateDailyCronExpression(CronExpressionBuilder expressionBuilder)
        {
            // Only the Hour and Minute of the DateTime are used; its date and seconds are ignored.
            // For example, 09:30 with a repeat of 3 passes minute 30, hour 9 and every 3 days.
            string generatedExpression = expressionBuilder.WithMinute(DailyStartingTime.Value!.Value.Minute)
                .WithHour(DailyStartingTime.Value!.Value.Hour)
                .WithEveryDays(DailyRepeat.Value!.Value)
                .Build();
            SetCronExpression(generatedExpression);
        }

        private bool IsWeeklyValid()
        {
            // With a null list, Count is a null int?, and null > 0 is false. So the check fails
            // both when no list exists and when the list is empty.
            return WeeklyStartingTime.Value != null && WeeklyDaysToRunOn.Value?.Count > 0;
        }

        private void GenerateWeeklyCronExpression(CronExpressionBuilder expressionBuilder)
        {
            // Days are passed in the list's own order, which the multi-select conversion keeps
            // from the selection.
            string generatedExpression = expressionBuilder.WithMinute(WeeklyStartingTime.Value!.Value.Minute)
                .WithHour(WeeklyStartingTime.Value!.Value.Hour)
                .WithDaysOfTheWeek(WeeklyDaysToRunOn.Value.ToArray())
                .Build();
            SetCronExpression(generatedExpression);
        }

        private bool IsMonthlyValid()
        {
            // All three monthly inputs must be present, and the day list must be non-empty by the
            // same null-safe Count test as the weekly check.
            return MonthlyRepeat.Value != null && MonthlyDaysToRunOn.Value?.Count > 0 && MonthlyStartingTime.Value != null;
        }

        private void GenerateMonthlyCronExpression(CronExpressionBuilder expressionBuilder)
        {
            string generatedExpression = expressionBuilder.WithMinute(MonthlyStartingTime.Value!.Value.Minute)
                .WithHour(MonthlyStartingTime.Value!.Value.Hour)
                .WithDaysOfTheWeek(MonthlyDaysToRunOn.Value.ToArray())
                .WithEveryMonths(MonthlyRepeat.Value!.Value)
                .Build();
            SetCronExpression(generatedExpression);
        }

        private void SetCronExpression(string cronExpression)
        {
            // The value is written to the model item property, not to the CronExpression design
            // property, so the activity receives it directly.
            ModelItem.Properties["CronExpression"].SetValue(cronExpression);
        }

        private void UpdateTimeZone()
        {
            // Example: the USE_TENANT_TIMEZONE id is stored as null, and any other id is stored as
            // it is. This mirrors the null fallback applied when the value is read in
            // InitializeModelAsync.
            var timeZoneValue = TimeZone.Value == TenantTimeZoneId ? null : TimeZone.Value;
            ModelItem.Properties["TimeZone"].SetValue(timeZoneValue);
        }
    }
}
