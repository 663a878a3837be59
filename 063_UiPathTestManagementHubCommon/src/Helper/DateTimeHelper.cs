/*
 * Converts a DateTime to whole seconds since the Unix epoch, rounding to the nearest second; the
 * subtraction ignores Kind, so local values count as UTC.
 */
using System;

namespace UiPath.TestManagementHub.Common.Helper
{
    public static class DateTimeHelper
    {
        public static long ToEpoch(this DateTime dateTime)
        {
            DateTime timeOfReference = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            TimeSpan elapsedTime = dateTime - timeOfReference;
            long epochTime = Convert.ToInt64(elapsedTime.TotalSeconds);
            return epochTime;
        }
    }
}
