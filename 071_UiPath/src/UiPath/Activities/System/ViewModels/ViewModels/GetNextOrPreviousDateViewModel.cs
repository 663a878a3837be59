/*
 * Design-time view model for an activity that moves a source DateTime to the next or previous
 * point of a chosen unit of time, and previews the result. InitializeModel lays out the properties
 * and fills the two dropdowns from the localized label helpers. A registered dependency on
 * UnitOfTime.Value triggers the "UpdateDayOfWeek" rule, which toggles the weekday picker.
 * ProcessPreview calls GetNextOrPreviousDate.GetNextOrPreviousFromDate with the current Source,
 * operation, unit and weekday values.
 */
using System;
using System.Activities.DesignViewModels;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using UiPath.Activities.System.Date;
using UiPath.Activities.System.Properties;
using UiPath.Core.Activities;
using UiPath.Core.Activities.DateTimeUtilities;
using UiPath.Shared.Activities;

namespace UiPath.Activities.System.ViewModels.ViewModels
{
    [ExcludeFromCodeCoverage]
    internal sealed class GetNextOrPreviousDateViewModel : DateHandlingActivitiesBaseViewModel<DateTime>
    {
        public GetNextOrPreviousDateViewModel(IDesignServices services) : base(services)
        {
        }

        #region Properties

        public DesignProperty<GetNextOrPreviousOperations> SelectedOperation { get; set; }

        public DesignProperty<UnitsOfTime> UnitOfTime { get; set; }

        public DesignProperty<DayOfWeek> DayOfWeekSelection { get; set; }

        #endregion

        #region Helper Methods

        protected override void InitializeModel()
        {
            base.InitializeModel();
            // Source gets index 0 and SelectedOperation gets 1. After that, order is not
            // incremented again, so UnitOfTime and DayOfWeekSelection both take index 2 and share
            // one row.
            var order = 0;
            Source.OrderIndex = order++;
            SelectedOperation.OrderIndex = order++;
            SelectedOperation.Widget = new DefaultWidget { Type = "RadioGroup" };
            SelectedOperation.Value = GetNextOrPreviousOperations.Next;
            // The column order separates the two properties on that shared row: UnitOfTime is
            // column 0 and DayOfWeekSelection is column 1.
            var columnOrder = 0;

            UnitOfTime.OrderIndex = order;
            UnitOfTime.ColumnOrder = columnOrder++;
            // Each item's id is the enum name and its label comes from GetTimeUnitTranslation.
            // That method throws for any unit it does not map, so the data list must contain only
            // mapped units.
            UnitOfTime.DataSource = DataSourceBuilder<UnitsOfTime>
                .WithId(t => t.ToString())
                .WithLabel(t => GetTimeUnitTranslation(t))
                .WithData(GetOrderedUnitsOfTime())
                .Build();

            DayOfWeekSelection.OrderIndex = order;
            DayOfWeekSelection.ColumnOrder = columnOrder;
            DayOfWeekSelection.DataSource = DataSourceBuilder<DayOfWeek>
                .WithId(d => d.ToString())
                .WithLabel(d => GetWeekDayTranslation(d))
                .WithData(GetDaysOfWeek())
                .Build();
        }

        protected override void ManualRegisterDependencies()
        {
            base.ManualRegisterDependencies();
            // The string passed here must match the rule name used in InitializeRules, otherwise
            // changing the unit would not re-run the visibility rule.
            RegisterDependency(UnitOfTime, nameof(UnitOfTime.Value), "UpdateDayOfWeek");
        }

        protected override void InitializeRules()
        {
            base.InitializeRules();
            Rule("UpdateDayOfWeek", () =>
            {
                // The weekday only matters for DayOfTheWeek, so it is hidden for every other unit.
                // It is required exactly when shown, so a hidden picker never fails validation.
                DayOfWeekSelection.IsVisible = UnitOfTime.Value == UnitsOfTime.DayOfTheWeek;
                DayOfWeekSelection.IsRequired = DayOfWeekSelection.IsVisible;
            });
        }

        /// <summary>
        /// Maps each of the seven DayOfWeek values to its localized display name. Any other value
        /// throws NotImplementedException.
        /// </summary>
        private static string GetWeekDayTranslation(DayOfWeek day)
        {
            return day switch
            {
                DayOfWeek.Monday => UiPath_System_Activities.Activity_TimeTrigger_DayOfWeek_Monday_DisplayName,
                DayOfWeek.Tuesday => UiPath_System_Activities.Activity_TimeTrigger_DayOfWeek_Tuesday_DisplayName,
                DayOfWeek.Wednesday => UiPath_System_Activities.Activity_TimeTrigger_DayOfWeek_Wednesday_DisplayName,
                DayOfWeek.Thursday => UiPath_System_Activities.Activity_TimeTrigger_DayOfWeek_Thursday_DisplayName,
                DayOfWeek.Friday => UiPath_System_Activities.Activity_TimeTrigger_DayOfWeek_Friday_DisplayName,
                DayOfWeek.Saturday => UiPath_System_Activities.Activity_TimeTrigger_DayOfWeek_Saturday_DisplayName,
                DayOfWeek.Sunday => UiPath_System_Activities.Activity_TimeTrigger_DayOfWeek_Sunday_DisplayName,
                _ => throw new NotImplementedException()
            };
        }
        private static string GetTimeUnitTranslation(UnitsOfTime timeUnit)
        {
            return timeUnit switch
            {
                UnitsOfTime.Seconds => UiPath_System_Activities.DateTime_UnitOfTimeSeconds,
                UnitsOfTime.Minutes => UiPath_System_Activities.DateTime_UnitOfTimeMinutes,
                UnitsOfTime.Hours => UiPath_System_Activities.DateTime_UnitOfTimeHours,
                UnitsOfTime.Days => UiPath_System_Activities.DateTime_UnitOfTimeDays,
                UnitsOfTime.DayOfTheWeek => UiPath_System_Activities.DateTime_UnitOfTimeDayOfTheWeek,
                UnitsOfTime.Weeks => UiPath_System_Activities.DateTime_UnitOfTimeWeeks,
                UnitsOfTime.Months => UiPath_System_Activities.DateTime_UnitOfTimeMonths,
                UnitsOfTime.Years => UiPath_System_Activities.DateTime_UnitOfTimeYears,
                _ => throw new NotImplementedException()
            };
        }

        /// <summary>
        /// Returns all seven weekdays rotated so the installed UI culture's first day of the week
        /// comes first.
        /// </summary>
        private static IReadOnlyList<DayOfWeek> GetDaysOfWeek()
        {
            var days = Enum.GetValues(typeof(DayOfWeek))
              .Cast<DayOfWeek>()
              .ToList();

            var firstDayOfWeek = CultureInfo.InstalledUICulture.DateTimeFormat.FirstDayOfWeek;
            var firstDayIndex = days.IndexOf(firstDayOfWeek);
            // Example: a Monday-first culture gives index 1, producing Monday through Saturday
            // followed by Sunday. A Sunday-first culture gives index 0 and keeps the enum order.
            if (firstDayIndex > 0)
            {
                days = days.Skip(firstDayIndex)
                   .Concat(days.Take(firstDayIndex))
                   .ToList();
            }

            return days;
        }

        private static IReadOnlyList<UnitsOfTime> GetOrderedUnitsOfTime()
        {
            // Units are listed in enum declaration order, so reordering the enum reorders the
            // dropdown; Quarters has no label here.
            return Enum.GetValues(typeof(UnitsOfTime))
                .Cast<UnitsOfTime>()
                .Where(u => u != UnitsOfTime.Quarters)
                .ToList();
        }

        /// <summary>
        /// Reads Source's literal value through the nullable's .Value, so it relies on the base
        /// preview validation having rejected a missing or expression-only Source. The result is
        /// formatted with the "F" full date/time pattern of the current culture.
        /// </summary>
        protected override List<string> ProcessPreview()
        {
            return new List<string>
            {
                GetNextOrPreviousDate
                    .GetNextOrPreviousFromDate(Source.Value.GetInArgumentValue()!.Value, SelectedOperation.Value, UnitOfTime.Value, DayOfWeekSelection.Value)
                    .ToString("F")
            };
        }

        #endregion
    }
}
