/*
 * Converts a polling interval and the name of its time unit into a number of seconds.
 */
using System;
using UiPath.TestManagementHub.Heatmap.Abstractions.Enums;

namespace UiPath.TestManagementHub.Sap.Connector.Helper
{
    public static class TimePeriodHelper
    {
        public static double GetIntervalInSeconds(int pollingInterval, string timeUnit){


            const int minutesInHour = 60;
            var secondsInMinute = minutesInHour * 60;
            var secondsInDay = secondsInMinute * 24;

            // Enum.Parse throws for a name that is not in SapPollingTimeUnit. A numeric string
            // parses even when its value is undefined, and if it matches none of the cases it
            // reaches the default branch.
            switch (Enum.Parse<SapPollingTimeUnit>(timeUnit))
            {
                case SapPollingTimeUnit.Seconds:
                    return pollingInterval;
                case SapPollingTimeUnit.Minutes:
                    // minutesInHour is 60 and secondsInMinute is 3600, so 5 Minutes gives 300
                    // seconds and 2 Hours gives 7200 seconds.
                    return pollingInterval * minutesInHour;
                case SapPollingTimeUnit.Hours:
                    return pollingInterval * secondsInMinute;
                case SapPollingTimeUnit.Days:
                    return pollingInterval * secondsInDay;
                default:
                    throw new NotSupportedException($"Time Unit {timeUnit} is not supported.");
            }

        }
    }
}
