/*
 * Builds a seven-field cron string through chained calls on one mutable builder. Every field
 * starts as "*", and each With method sets its own field while turning any still-unset finer field
 * into "0", so the schedule fires once at the start of the chosen unit. Day-of-month and
 * day-of-week are kept from both being active by setting one of them to "?". Because only "*" is
 * replaced, values set by earlier calls survive later ones, so the order of calls shapes the
 * result.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.Core.Activities.Utilities
{
    internal sealed class CronExpressionBuilder
    {
        private const string Any = "*";
        private const string Zero = "0";
        /// <summary>
        /// Marks the day field that is not in force.
        /// </summary>
        private const string Undefined = "?";
        
        /// <summary>
        /// Fields are stored in the order Build writes them: second, minute, hour, day-of-month,
        /// month, day-of-week, year.
        /// </summary>
        private string _second;
        private string _minute;
        private string _hour;
        private string _dayOfTheMonth;
        private string _month;
        private string _dayOfTheWeek;
        private string _year;

        private CronExpressionBuilder()
        {
            _second = Any;
            _minute = Any;
            _hour = Any;
            _dayOfTheMonth = Any;
            _month = Any;
            _dayOfTheWeek = Any;
            _year = Any;
        }
        
        public static CronExpressionBuilder Create()
        {
            return new CronExpressionBuilder();
        }

        public CronExpressionBuilder WithEveryMinutes(int minutesInterval)
        {
            // Only "*" is replaced, so a second chosen earlier is kept.
            if (this._second == Any)
            {
                _second = Zero;
            }

            // Turning day-of-week into "?" leaves day-of-month "*" as the only day rule in force.
            if (this._dayOfTheWeek == Any)
            {
                _dayOfTheWeek = Undefined;
            }

            _minute = $"*/{minutesInterval}";
            return this;
        }
        
        public CronExpressionBuilder WithMinute(int minute)
        {
            if (this._second == Any)
            {
                _second = Zero;
            }
            
            if (this._dayOfTheWeek == Any)
            {
                _dayOfTheWeek = Undefined;
            }

            _minute = $"{minute}";
            return this;
        }
        
        public CronExpressionBuilder WithEveryHours(int hoursInterval)
        {
            if (this._second == Any)
            {
                _second = Zero;
            }

            if (this._minute == Any)
            {
                _minute = Zero;
            }
            
            if (this._dayOfTheWeek == Any)
            {
                _dayOfTheWeek = Undefined;
            }

            _hour = $"*/{hoursInterval}";
            return this;
        }
        
        public CronExpressionBuilder WithHour(int hour)
        {
            if (this._second == Any)
            {
                _second = Zero;
            }

            if (this._minute == Any)
            {
                _minute = Zero;
            }
            
            if (this._dayOfTheWeek == Any)
            {
                _dayOfTheWeek = Undefined;
            }

            _hour = $"{hour}";
            return this;
        }
        
        public CronExpressionBuilder WithEveryDays(int daysInterval)
        {
            if (this._second == Any)
            {
                _second = Zero;
            }

            if (this._minute == Any)
            {
                _minute = Zero;
            }

            if (this._hour == Any)
            {
                _hour = Zero;
            }
            
            if (this._dayOfTheWeek == Any)
            {
                _dayOfTheWeek = Undefined;
            }

            _dayOfTheMonth = $"*/{daysInterval}";
            return this;
        }
        
        public CronExpressionBuilder WithDaysOfTheWeek(params DayOfWeek[] daysOfWeek)
        {
            if (this._second == Any)
            {
                _second = Zero;
            }

            if (this._minute == Any)
            {
                _minute = Zero;
            }

            if (this._hour == Any)
            {
                _hour = Zero;
            }

            _dayOfTheWeek = DaysOfWeekToCronRange(daysOfWeek);

            // An empty list returns "*", and day-of-month is then left unchanged.
            if (_dayOfTheWeek != Any)
            {
                _dayOfTheMonth = Undefined;
            }
            
            return this;
        }
        
        public CronExpressionBuilder WithDaysOfTheMonth(params string[] daysOfMonth)
        {
            if (this._second == Any)
            {
                _second = Zero;
            }

            if (this._minute == Any)
            {
                _minute = Zero;
            }

            if (this._hour == Any)
            {
                _hour = Zero;
            }

            _dayOfTheMonth = DaysOfMonthToCronRange(daysOfMonth);

            // An empty list returns "*", and day-of-week is then left unchanged.
            if (_dayOfTheMonth != Any)
            {
                _dayOfTheWeek = Undefined;
            }
            
            return this;
        }
        
        public CronExpressionBuilder WithEveryMonths(int monthsInterval)
        {
            if (this._second == Any)
            {
                _second = Zero;
            }

            if (this._minute == Any)
            {
                _minute = Zero;
            }

            if (this._hour == Any)
            {
                _hour = Zero;
            }

            // A chosen weekday keeps priority and day-of-month yields to it; with no day rule at
            // all, the run is pinned to the 1st of the month.
            if (this._dayOfTheWeek is not (Any or Undefined))
            {
                _dayOfTheMonth = Undefined;
            } 
            else if (this._dayOfTheMonth == Any)
            {
                _dayOfTheMonth = "1";
                _dayOfTheWeek = Undefined;
            }

            _month = $"*/{monthsInterval}";
            return this;
        }
        
        public string Build()
        {
            // No method sets the year, so it always stays "*".
            return $"{_second} {_minute} {_hour} {_dayOfTheMonth} {_month} {_dayOfTheWeek} {_year}";
        }

        private string DaysOfWeekToCronRange(IReadOnlyList<DayOfWeek> daysOfWeek)
        {
            if (daysOfWeek.Count < 1)
            {
                return Any;
            }

            // DayOfWeek counts Sunday as 0 through Saturday as 6, shifted here to 1 to 7; Monday
            // and Friday give "2,6".
            return string.Join(",", daysOfWeek.Cast<int>().Select(d => (d + 1).ToString()));
        }

        private string DaysOfMonthToCronRange(IReadOnlyList<string> daysOfMonth)
        {
            if (daysOfMonth.Count < 1)
            {
                return Any;
            }

            // Days are joined as given, without checks; {"1", "15"} gives "1,15".
            return string.Join(",", daysOfMonth);
        }
    }
}
