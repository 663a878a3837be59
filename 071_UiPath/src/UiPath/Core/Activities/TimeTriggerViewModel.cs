/*
 * Provides the designer view model for a time-based trigger activity: it sets up the editor
 * fields, shows only those that fit the chosen frequency, and turns the user's choices into a cron
 * expression. InitializeModelAsync configures widgets, ordering and data sources. The named rules,
 * wired to property changes in ManualRegisterDependencies, recompute field visibility, the cron
 * text and the time zone. GenerateCronExpression writes the result to both the model item and the
 * CronExpression field. ProcessPreview validates the active frequency and lists the next three
 * fire times in the zone that UpdateTimeZone last resolved into _previewTimeZone.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Activities.Api.Base;
using UiPath.Core.Activities.Utilities;
using System.Activities.DesignViewModels;
using System.Activities.ViewModels;
using System.Activities.ViewModels.Interfaces;
using UiPath.Activities.Studio.Contracts;
using UiPath.Activities.System.Properties;
using UiPath.Activities.System.Workflow.ViewModels;
using TimeTrigger = UiPath.Core.Activities.TimeTrigger;
using TimeTriggerUtilities = UiPath.Core.Activities.TimeTriggerUtilities;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// View model whose design properties mirror the trigger's settings; the time zone and cron
    /// text are also pushed into the underlying model item by hand.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class TimeTriggerViewModel : PreviewActivityViewModel
    {
        /// <summary>
        /// Marker shown in the TimeZone field to mean the tenant's zone; UpdateTimeZone stores null
        /// in the model instead of this text, and InitializeModelAsync maps a stored null back to
        /// it.
        /// </summary>
        public const string TenantTimeZoneId = "USE_TENANT_TIMEZONE";

        /// <summary>
        /// These names link each RegisterDependency call to the Rule of the same name in
        /// InitializeRules, so a name changed in one place must be changed in the other.
        /// </summary>
        private const string VisibilityFromTimeFrequencyRuleName = "VisibleTimeFrequency";
        private const string VisibilityFromMonthDaySelectionRuleName = "VisibleMonthDaySelection";
        private const string GenerateCronExpressionRuleName = "GenerateCronExpression";
        private const string UpdateTimeZoneRuleName = "UpdateTimeZone";

        /// <summary>
        /// Assigned in InitializeModelAsync and used twice: as the TimeZone field's dynamic data
        /// source and, in UpdateTimeZone, to look up the tenant's zone id.
        /// </summary>
        private TimeTriggerTimeZoneDataSourceBuilder _timeZoneDynamicDataSourceBuilder;

        /// <summary>
        /// Not mapped, so its value is read from and written back to the model item's TimeZone
        /// property explicitly (InitializeModelAsync and UpdateTimeZone).
        /// </summary>
        [NotMappedProperty]
        public DesignProperty<string> TimeZone { get; set; }
        public DesignProperty<TimeTrigger.TimeFrequency> Frequency { get; set; }
        public DesignProperty<int?> MinuteByMinuteRepeat { get; set; }
        public DesignProperty<int?> HourlyRepeat { get; set; }
        public DesignProperty<int?> HourlyStartingMinutes { get; set; }
        public DesignProperty<int?> DailyRepeat { get; set; }
        public DesignProperty<DateTime?> DailyStartingTime { get; set; }
        public DesignProperty<List<System.DayOfWeek>> WeeklyDaysToRunOn { get; set; }
        public DesignProperty<DateTime?> WeeklyStartingTime { get; set; }
        public DesignProperty<int?> MonthlyRepeat { get; set; }
        public DesignProperty<TimeTrigger.MonthDaySelectionType> MonthDaySelection { get; set; }
        public DesignProperty<List<string>> DaysOfMonthToRunOn { get; set; }
        public DesignProperty<List<System.DayOfWeek>> MonthlyDaysToRunOn { get; set; }
        public DesignProperty<DateTime?> MonthlyStartingTime { get; set; }
        public DesignProperty<string> CronExpression { get; set; }
        /// <summary>
        /// Read-only display text filled by SetupTriggerEveryPlaceHolderRules for frequencies that
        /// have no repeat field of their own.
        /// </summary>
        public DesignProperty<string> TriggerEveryPlaceHolder { get; set; }

        public DesignOutArgument<CurrentJobInfo> Result { get; set; }

        public TimeTriggerViewModel(IDesignServices services) : base(services)
        {
        }

        /// <summary>
        /// Runs after the base initialization and sets each field's widget, data source and
        /// OrderIndex/ColumnOrder; visibility is left to the rules.
        /// </summary>
        protected override async ValueTask InitializeModelAsync()
        {
            await base.InitializeModelAsync();
            var accessProvider = Services.GetService<IAccessProvider>();

            // A missing or non-string stored value becomes null here and then falls back to the
            // tenant marker.
            TimeZone.Value = ModelItem.Properties["TimeZone"].ComputedValue as string;
            TimeZone.Value ??= TenantTimeZoneId;

            _timeZoneDynamicDataSourceBuilder = new TimeTriggerTimeZoneDataSourceBuilder(accessProvider);

            // The field is an auto-complete fed by the dynamic builder; the metadata value is
            // "True", so only entries from that data source are accepted.
            TimeZone.SupportsDynamicDataSourceQuery = true;
            TimeZone.RegisterService<IDynamicDataSourceBuilder>(_timeZoneDynamicDataSourceBuilder);
            TimeZone.Widget = new DefaultWidget
            {
                Type = "AutoComplete",
                Metadata = new()
                {
                    ["SupportOnlyDataSourceValues"] = true.ToString()
                }
            };

            // Ids are the enum names and labels are localized; the list comes from
            // GetTimeFrequencies, so Specific is never offered.
            Frequency.ConfigureDataSource(builder => builder
                .WithId(s => s.ToString())
                .WithLabel(s => GetFrequencyTranslation(s)))
                .Data = GetTimeFrequencies();
            Frequency.OrderIndex = 0;
            Frequency.ColumnOrder = 1;

            // Frequency sits at OrderIndex 0, ColumnOrder 1, and several fields share OrderIndex 0
            // at ColumnOrder 0; the rules make exactly one of them visible per frequency: the
            // minute, hourly, daily or monthly repeat, or this placeholder for Weekly and
            // CronExpression.
            TriggerEveryPlaceHolder.OrderIndex = 0;
            TriggerEveryPlaceHolder.ColumnOrder = 0;
            TriggerEveryPlaceHolder.IsReadOnly = true;

            MinuteByMinuteRepeat.Widget = CreateIntegerPlainNumberWidget();
            MinuteByMinuteRepeat.OrderIndex = 0;
            MinuteByMinuteRepeat.ColumnOrder = 0;

            HourlyRepeat.Widget = CreateIntegerPlainNumberWidget();
            HourlyRepeat.OrderIndex = 0;
            HourlyRepeat.ColumnOrder = 0;

            HourlyStartingMinutes.Widget = CreateIntegerPlainNumberWidget();
            HourlyStartingMinutes.OrderIndex = 2;

            DailyRepeat.Widget = CreateIntegerPlainNumberWidget();
            DailyRepeat.OrderIndex = 0;
            DailyRepeat.ColumnOrder = 0;

            DailyStartingTime.Widget = new DefaultWidget
            {
                Type = "Time"
            };
            DailyStartingTime.OrderIndex = 2;

            // Multi-select over the seven weekdays in Monday-to-Sunday order; fromList copies the
            // selection into a new list, while toList hands the stored list back unchanged.
            WeeklyDaysToRunOn.DataSource = DataSourceBuilder<System.DayOfWeek>
                .WithId(d => d.ToString())
                .WithLabel(d => GetWeekDayTranslation(d))
                .WithMultipleSelection(
                    fromList: list => new List<System.DayOfWeek>(list),
                    toList: value => value)
                .WithData(GetDaysOfWeek())
                .Build();

            WeeklyDaysToRunOn.Widget = new DefaultWidget
            {
                Type = "MultiSelect"
            };

            WeeklyDaysToRunOn.OrderIndex = 2;

            WeeklyStartingTime.Widget =new DefaultWidget
            {
                Type = "Time"
            };

            WeeklyStartingTime.OrderIndex = 3;

            MonthlyRepeat.Widget = CreateIntegerPlainNumberWidget();
            MonthlyRepeat.OrderIndex = 0;
            MonthlyRepeat.ColumnOrder = 0;

            // Built exactly like the weekly day list, so the monthly weekday choice offers the
            // same ids and labels.
            MonthlyDaysToRunOn.DataSource = DataSourceBuilder<System.DayOfWeek>
                .WithId(d => d.ToString())
                .WithLabel(d => GetWeekDayTranslation(d))
                .WithMultipleSelection(
                    fromList: list => new List<System.DayOfWeek>(list),
                    toList: value => value)
                .WithData(GetDaysOfWeek())
                .Build();

            MonthDaySelection.OrderIndex = 2;

            MonthlyDaysToRunOn.Widget = new DefaultWidget
            {
                Type = "MultiSelect"
            };

            MonthlyDaysToRunOn.OrderIndex = 3;

            // Ids are the strings themselves ("L", "LW", "1" to "31"), and labels come from
            // GetMonthDayTranslation, which throws on any other string.
            DaysOfMonthToRunOn.DataSource = DataSourceBuilder<string>
                .WithId(d => d)
                .WithLabel(d => GetMonthDayTranslation(d))
                .WithMultipleSelection(
                    fromList: list => new List<string>(list),
                    toList: value => value)
                .WithData(GetDaysOfMonth())
                .Build();

            DaysOfMonthToRunOn.Widget = new DefaultWidget
            {
                Type = "MultiSelect"
            };
            DaysOfMonthToRunOn.OrderIndex = 3;

            MonthlyStartingTime.Widget = new DefaultWidget
            {
                Type = "Time"
            };

            MonthlyStartingTime.OrderIndex = 4;

            Preview.DisplayName = UiPath_System_Activities.Activity_TimeTrigger_Preview_DisplayName;
            Preview.Tooltip = UiPath_System_Activities.Activity_TimeTrigger_Preview_Description;
        }

        /// <summary>
        /// Binds value changes of Frequency, MonthDaySelection and TimeZone to their rules; cron
        /// generation is registered without a source property, so it is not tied to one field.
        /// </summary>
        protected override void ManualRegisterDependencies()
        {
            base.ManualRegisterDependencies();

            RegisterDependency(Frequency, PropertyName.Value(), VisibilityFromTimeFrequencyRuleName);
            RegisterDependency(MonthDaySelection, PropertyName.Value(), VisibilityFromMonthDaySelectionRuleName);
            RegisterDependency(TimeZone, PropertyName.Value(), UpdateTimeZoneRuleName);
            RegisterDependencyAlwaysUpdate(GenerateCronExpressionRuleName);
        }

        /// <summary>
        /// Each rule only reads current field values and sets visibility or derived values, so
        /// running one again gives the same result.
        /// </summary>
        protected override void InitializeRules()
        {
            base.InitializeRules();

            // The visibility of every frequency-specific field is recomputed whenever Frequency
            // changes, so fields of the frequency just left are hidden.
            Rule(VisibilityFromTimeFrequencyRuleName, () =>
            {
                SetupMinuteByMinuteRules();
                SetupHourlyRules();
                SetupDailyRules();
                SetupTriggerEveryPlaceHolderRules();
                SetupWeeklyRules();
                SetupMonthlyRules();
                SetupCronExpressionRules();
            });

            // Only the monthly group depends on the day-selection type, so only that part is
            // recomputed here.
            Rule(VisibilityFromMonthDaySelectionRuleName, () =>
            {
                SetupMonthlyRules();
            });

            Rule(GenerateCronExpressionRuleName, () =>
            {
                GenerateCronExpression();
            });

            Rule(UpdateTimeZoneRuleName, () =>
            {
                UpdateTimeZone();
            });
        }

        /// <summary>
        /// Localized label for each frequency; a value outside the enum throws
        /// NotImplementedException.
        /// </summary>
        private static string GetFrequencyTranslation(TimeTrigger.TimeFrequency frequency)
        {
            return frequency switch
            {
                TimeTrigger.TimeFrequency.MinuteByMinute => UiPath_System_Activities.Activity_TimeTrigger_Frequency_MinuteByMinute,
                TimeTrigger.TimeFrequency.Hourly => UiPath_System_Activities.Activity_TimeTrigger_Frequency_Hourly,
                TimeTrigger.TimeFrequency.Daily => UiPath_System_Activities.Activity_TimeTrigger_Frequency_Daily,
                TimeTrigger.TimeFrequency.Weekly => UiPath_System_Activities.Activity_TimeTrigger_Frequency_Weekly,
                TimeTrigger.TimeFrequency.Monthly => UiPath_System_Activities.Activity_TimeTrigger_Frequency_Monthly,
                TimeTrigger.TimeFrequency.CronExpression => UiPath_System_Activities.Activity_TimeTrigger_Frequency_CronExpression,
                TimeTrigger.TimeFrequency.Specific => UiPath_System_Activities.Activity_TimeTrigger_Frequency_SpecificDays,
                _ => throw new NotImplementedException()
            };
        }

        /// <summary>
        /// Takes every TimeFrequency value in enum order and drops Specific, so the dropdown offers
        /// only the six frequencies that ProcessPreview can validate.
        /// </summary>
        private static IReadOnlyList<TimeTrigger.TimeFrequency> GetTimeFrequencies()
        {
            var frequencyList = Enum.GetValues(typeof(TimeTrigger.TimeFrequency))
                .Cast<TimeTrigger.TimeFrequency>()
                .ToList();

            // Remove unused property
            frequencyList.RemoveAll(tf => tf == TimeTrigger.TimeFrequency.Specific);

            return frequencyList;
        }

        /// <summary>
        /// Number widget with a step of "1", used by every repeat count and by the hourly starting
        /// minute.
        /// </summary>
        private static IWidget CreateIntegerPlainNumberWidget()
        {
            return new DefaultWidget
            {
                Type = "PlainNumber",
                Metadata = new()
                {
                    ["Step"] = "1"
                }
            };
        }

        /// <summary>
        /// Localized weekday name; all seven DayOfWeek values are mapped, so the default arm is
        /// reached only for a value outside the enum.
        /// </summary>
        private static string GetWeekDayTranslation(System.DayOfWeek day)
        {
            return day switch
            {
                System.DayOfWeek.Monday => UiPath_System_Activities.Activity_TimeTrigger_DayOfWeek_Monday_DisplayName,
                System.DayOfWeek.Tuesday => UiPath_System_Activities.Activity_TimeTrigger_DayOfWeek_Tuesday_DisplayName,
                System.DayOfWeek.Wednesday => UiPath_System_Activities.Activity_TimeTrigger_DayOfWeek_Wednesday_DisplayName,
                System.DayOfWeek.Thursday => UiPath_System_Activities.Activity_TimeTrigger_DayOfWeek_Thursday_DisplayName,
                System.DayOfWeek.Friday => UiPath_System_Activities.Activity_TimeTrigger_DayOfWeek_Friday_DisplayName,
                System.DayOfWeek.Saturday => UiPath_System_Activities.Activity_TimeTrigger_DayOfWeek_Saturday_DisplayName,
                System.DayOfWeek.Sunday => UiPath_System_Activities.Activity_TimeTrigger_DayOfWeek_Sunday_DisplayName,
                _ => throw new NotImplementedException()
            };
        }

        /// <summary>
        /// Day numbers 1 to 31 are shown as they are; "L" and "LW" get localized labels, and
        /// anything else, such as "0" or "32", throws.
        /// </summary>
        private static string GetMonthDayTranslation(string day)
        {
            if (int.TryParse(day, out var intDay) && 1 <= intDay && intDay <= 31)
            {
                return day;
            }

            return day switch
            {
                "L" => UiPath_System_Activities.Activity_TimeTrigger_DayOfMonth_LastDay,
                "LW" => UiPath_System_Activities.Activity_TimeTrigger_DayOfMonth_LastWeekday,
                _ => throw new NotImplementedException()
            };
        }

        /// <summary>
        /// Enum order starts with Sunday (0); removing it and appending it gives Monday, Tuesday,
        /// and so on through Saturday, with Sunday last.
        /// </summary>
        private static IReadOnlyList<System.DayOfWeek> GetDaysOfWeek()
        {
            List<System.DayOfWeek> daysOfWeek = Enum.GetValues(typeof(System.DayOfWeek))
                .Cast<System.DayOfWeek>()
                .ToList();

            // Put Sunday at the end of the list
            daysOfWeek.Remove(System.DayOfWeek.Sunday);
            daysOfWeek.Add(System.DayOfWeek.Sunday);

            return daysOfWeek;
        }

        /// <summary>
        /// Range(1, 31) yields "1" to "31"; inserting "LW" and then "L" at index 0 gives "L", "LW",
        /// "1" … "31", 33 entries in all.
        /// </summary>
        private static IReadOnlyList<string> GetDaysOfMonth()
        {
            var daysOfMonth = Enumerable.Range(1, 31)
                .Select(i => i.ToString())
                .ToList();
            daysOfMonth.Insert(0, "LW");
            daysOfMonth.Insert(0, "L");

            return daysOfMonth;
        }

        private void SetupMinuteByMinuteRules()
        {
            MinuteByMinuteRepeat.IsVisible = Frequency.Value == TimeTrigger.TimeFrequency.MinuteByMinute;
        }

        private void SetupHourlyRules()
        {
            HourlyRepeat.IsVisible = Frequency.Value == TimeTrigger.TimeFrequency.Hourly;
            HourlyStartingMinutes.IsVisible = Frequency.Value == TimeTrigger.TimeFrequency.Hourly;
        }

        private void SetupDailyRules()
        {
            DailyRepeat.IsVisible = Frequency.Value == TimeTrigger.TimeFrequency.Daily;
            DailyStartingTime.IsVisible = Frequency.Value == TimeTrigger.TimeFrequency.Daily;
        }

        /// <summary>
        /// Weekly shows "1" and CronExpression shows "Custom" in the repeat column; for other
        /// frequencies the value is cleared to null and the field hidden.
        /// </summary>
        private void SetupTriggerEveryPlaceHolderRules()
        {
            TriggerEveryPlaceHolder.IsVisible = Frequency.Value == TimeTrigger.TimeFrequency.Weekly
                || Frequency.Value == TimeTrigger.TimeFrequency.CronExpression;
            TriggerEveryPlaceHolder.Value = Frequency.Value switch
            {
                TimeTrigger.TimeFrequency.Weekly => "1",
                TimeTrigger.TimeFrequency.CronExpression => "Custom",
                _ => null
            };
        }

        private void SetupWeeklyRules()
        {
            WeeklyStartingTime.IsVisible = Frequency.Value == TimeTrigger.TimeFrequency.Weekly;
            WeeklyDaysToRunOn.IsVisible = Frequency.Value == TimeTrigger.TimeFrequency.Weekly;
        }

        /// <summary>
        /// The two day pickers show only for Monthly, and only the one matching MonthDaySelection:
        /// Day shows day-of-month, Weekday shows weekdays.
        /// </summary>
        private void SetupMonthlyRules()
        {
            MonthlyRepeat.IsVisible = Frequency.Value == TimeTrigger.TimeFrequency.Monthly;
            MonthDaySelection.IsVisible = Frequency.Value == TimeTrigger.TimeFrequency.Monthly;
            DaysOfMonthToRunOn.IsVisible = Frequency.Value == TimeTrigger.TimeFrequency.Monthly
                                           && MonthDaySelection.Value == TimeTrigger.MonthDaySelectionType.Day;
            MonthlyDaysToRunOn.IsVisible = Frequency.Value == TimeTrigger.TimeFrequency.Monthly
                                           && MonthDaySelection.Value == TimeTrigger.MonthDaySelectionType.Weekday;
            MonthlyStartingTime.IsVisible = Frequency.Value == TimeTrigger.TimeFrequency.Monthly;
        }

        private void SetupCronExpressionRules()
        {
            CronExpression.IsVisible = Frequency.Value == TimeTrigger.TimeFrequency.CronExpression;
        }

        /// <summary>
        /// Builds a cron expression from the fields of the current frequency and stores it with
        /// SetCronExpression; if the required fields are incomplete, nothing is written and
        /// CronExpression keeps its previous value.
        /// </summary>
        private void GenerateCronExpression()
        {
            // In custom mode the user's own expression is the source of truth and is left
            // untouched.
            if (Frequency.Value == TimeTrigger.TimeFrequency.CronExpression)
            {
                return;
            }

            // A new builder per call, so no parts carry over from an earlier frequency; Frequency
            // has one value, so at most one branch below applies.
            var expressionBuilder = CronExpressionBuilder.Create();

            if (Frequency.Value == TimeTrigger.TimeFrequency.MinuteByMinute
                && IsMinuteByMinuteValid())
            {
                GenerateMinuteByMinuteCronExpression(expressionBuilder);
            }

            if (Frequency.Value == TimeTrigger.TimeFrequency.Hourly
                && IsHourlyValid())
            {
                GenerateHourlyCronExpression(expressionBuilder);
            }

            if (Frequency.Value == TimeTrigger.TimeFrequency.Daily
                && IsDailyValid())
            {
                GenerateDailyCronExpression(expressionBuilder);
            }

            if (Frequency.Value == TimeTrigger.TimeFrequency.Weekly
                && IsWeeklyValid())
            {
                GenerateWeeklyCronExpression(expressionBuilder);
            }

            if (Frequency.Value == TimeTrigger.TimeFrequency.Monthly
                && IsMonthlyValid())
            {
                GenerateMonthlyCronExpression(expressionBuilder);
            }
        }

        /// <summary>
        /// Each Is…Valid check tells whether every field its generator dereferences with .Value is
        /// set; the generators rely on this and read the nullable values without further checks.
        /// </summary>
        private bool IsMinuteByMinuteValid()
        {
            return MinuteByMinuteRepeat.Value != null;
        }

        private void GenerateMinuteByMinuteCronExpression(CronExpressionBuilder expressionBuilder)
        {
            var cronExpression = expressionBuilder
                .WithEveryMinutes(MinuteByMinuteRepeat.Value.Value)
                .Build();
            SetCronExpression(cronExpression);
        }

        private bool IsHourlyValid()
        {
            return HourlyRepeat.Value != null && HourlyStartingMinutes.Value != null;
        }

        /// <summary>
        /// For example, HourlyStartingMinutes 15 and HourlyRepeat 2 give a schedule at minute 15 of
        /// every second hour.
        /// </summary>
        private void GenerateHourlyCronExpression(CronExpressionBuilder expressionBuilder)
        {
            var cronExpression = expressionBuilder
                .WithMinute(HourlyStartingMinutes.Value.Value)
                .WithEveryHours(HourlyRepeat.Value.Value)
                .Build();
            SetCronExpression(cronExpression);
        }

        private bool IsDailyValid()
        {
            return DailyRepeat.Value != null && DailyStartingTime.Value != null;
        }

        /// <summary>
        /// Only the time of day of DailyStartingTime is used; for 08:30 the minute is 30 and the
        /// hour 8, and its date part is ignored.
        /// </summary>
        private void GenerateDailyCronExpression(CronExpressionBuilder expressionBuilder)
        {
            var cronExpression = expressionBuilder
                .WithMinute(DailyStartingTime.Value.Value.Minute)
                .WithHour(DailyStartingTime.Value.Value.Hour)
                .WithEveryDays(DailyRepeat.Value.Value)
                .Build();
            SetCronExpression(cronExpression);
        }

        /// <summary>
        /// A null day list counts as zero days, so the weekly schedule needs a time and at least
        /// one weekday.
        /// </summary>
        private bool IsWeeklyValid()
        {
            return WeeklyStartingTime.Value != null
                && (WeeklyDaysToRunOn.Value?.Count ?? 0) > 0;
        }

        private void GenerateWeeklyCronExpression(CronExpressionBuilder expressionBuilder)
        {
            var cronExpression = expressionBuilder
                .WithMinute(WeeklyStartingTime.Value.Value.Minute)
                .WithHour(WeeklyStartingTime.Value.Value.Hour)
                .WithDaysOfTheWeek(WeeklyDaysToRunOn.Value.ToArray())
                .Build();
            SetCronExpression(cronExpression);
        }

        /// <summary>
        /// A selection of Weekday requires weekdays; any other selection requires days of the
        /// month, the same split GenerateMonthlyCronExpression uses.
        /// </summary>
        private bool IsMonthlyValid()
        {
            return MonthlyRepeat.Value != null
                   && (MonthDaySelection.Value == TimeTrigger.MonthDaySelectionType.Weekday
                       ? (MonthlyDaysToRunOn.Value?.Count ?? 0) > 0
                       : (DaysOfMonthToRunOn.Value?.Count ?? 0) > 0)
                   && MonthlyStartingTime.Value != null;
        }

        /// <summary>
        /// Minute, hour and month interval are set first; the day part is then chosen from the list
        /// the selection points to.
        /// </summary>
        private void GenerateMonthlyCronExpression(CronExpressionBuilder expressionBuilder)
        {
            expressionBuilder
                .WithMinute(MonthlyStartingTime.Value.Value.Minute)
                .WithHour(MonthlyStartingTime.Value.Value.Hour)
                .WithEveryMonths(MonthlyRepeat.Value.Value);

            // The selection type decides which day list is used, because cron day-of-week and
            // day-of-month are filled in alternately here. IsMonthlyValid requires the list the
            // selection points to be non-empty, and that is the list used here.
            if (MonthDaySelection.Value == TimeTrigger.MonthDaySelectionType.Weekday)
            {
                expressionBuilder.WithDaysOfTheWeek((MonthlyDaysToRunOn.Value).ToArray());
            }
            else
            {
                expressionBuilder.WithDaysOfTheMonth((DaysOfMonthToRunOn.Value).ToArray());
            }

            var cronExpression = expressionBuilder.Build();
            SetCronExpression(cronExpression);
        }

        /// <summary>
        /// Writes to both the model item and the visible field, so the saved activity and the
        /// editor show the same expression.
        /// </summary>
        private void SetCronExpression(string cronExpression)
        {
            ModelItem.Properties["CronExpression"].SetValue(cronExpression);
            CronExpression.Value = cronExpression;
        }

        /// <summary>
        /// Zone id used by GetNextFireDates; it is set only by UpdateTimeZone and holds the
        /// tenant's real id rather than the marker.
        /// </summary>
        private string _previewTimeZone;

        /// <summary>
        /// Resolves the preview zone and stores the model value: the tenant marker or null is
        /// stored as null, while an explicit id is stored as it is.
        /// </summary>
        private async void UpdateTimeZone()
        {
            if (TimeZone.Value == TenantTimeZoneId || TimeZone.Value == null)
            {
                // The tenant's actual zone id is fetched so the preview can show real local times
                // even though the model keeps null.
                _previewTimeZone = await _timeZoneDynamicDataSourceBuilder.GetTenantTimeZoneIdAsync();
                ModelItem.Properties["TimeZone"].SetValue(null);
            }
            else
            {
                _previewTimeZone = TimeZone.Value;
                ModelItem.Properties["TimeZone"].SetValue(_previewTimeZone);
            }

            // The preview is refreshed only after _previewTimeZone is updated, so fire times are
            // computed in the newly chosen zone.
            ForceRefreshPreview();
        }

        /// <summary>
        /// The validity check matches the frequency's generator, and custom mode only needs
        /// non-empty text; a frequency outside these six throws before the try block.
        /// </summary>
        protected override List<string> ProcessPreview()
        {
            bool isValid = Frequency.Value switch
            {
                TimeTrigger.TimeFrequency.MinuteByMinute => IsMinuteByMinuteValid(),
                TimeTrigger.TimeFrequency.Hourly => IsHourlyValid(),
                TimeTrigger.TimeFrequency.Daily => IsDailyValid(),
                TimeTrigger.TimeFrequency.Weekly => IsWeeklyValid(),
                TimeTrigger.TimeFrequency.Monthly => IsMonthlyValid(),
                TimeTrigger.TimeFrequency.CronExpression => !string.IsNullOrEmpty(CronExpression.Value),
                _ => throw new NotImplementedException()
            };

            try
            {
                if (isValid)
                {
                    GenerateCronExpression();
                    // GenerateCronExpression runs first so CronExpression.Value reflects the
                    // current fields before up to three fire times are computed.
                    return GetNextFireDates(CronExpression.Value, 3);
                }
            }
            catch (Exception)
            {
                // Any failure while building or evaluating the expression, such as unparsable cron
                // text or an unknown zone id, yields an empty list instead of an error.
                return new List<string>();
            }

            // Incomplete input produces a single message line in place of dates.
            return new List<string>
            {
                UiPath_System_Activities.Activity_TimeTrigger_PreviewNotAvailableNoResults
            };
        }

        /// <summary>
        /// Returns at most count fire times after the current UTC instant, fewer if the schedule
        /// has no further matches, formatted in the preview time zone.
        /// </summary>
        public List<string> GetNextFireDates(string cronExpression, int count)
        {
            var locals = new List<string>();
            // If no zone id has been resolved yet, this lookup throws, and ProcessPreview's catch
            // turns that into an empty list.
            var timeZoneInfo = TimeZoneInfo.FindSystemTimeZoneById(_previewTimeZone);
            var expression = new TimeTriggerUtilities.CronExpression(cronExpression)
            {
                TimeZone = timeZoneInfo
            };

            var globals = DateTimeOffset.UtcNow;
            for (var index = 0; index < count; index++)
            {
                // Each search starts after the previous result, so the times are strictly
                // increasing, and a null result ends the list early.
                var nextValidDate = expression.GetNextValidTimeAfter(globals);
                if (nextValidDate == null)
                {
                    break;
                }

                // The offset is looked up for that moment in the zone, so times on either side of
                // a daylight-saving change show their own offsets.
                var currentLocal = nextValidDate.Value.ToOffset(timeZoneInfo.GetUtcOffset(nextValidDate.Value.DateTime));
                // Prints a short weekday, day, month name, year and 24-hour time with seconds,
                // followed by the offset from the K specifier.
                locals.Add(currentLocal.ToString("ddd, dd MMM yyyy HH':'mm':'ssK"));
                globals = nextValidDate.Value;
            }

            return locals;
        }

    }
}
