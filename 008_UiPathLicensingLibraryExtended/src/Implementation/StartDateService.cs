/*
 * Keeps two Unix-millisecond timestamps in a license data dictionary, the current start date and
 * the previous one, and checks them against a 24-hour threshold. UpdateStartDate moves the current
 * value into the previous slot when validation passes and then records the present time.
 * GetStartDate reads the current value back.
 */
#nullable enable

using System;
using System.Collections.Generic;
using UiPath.Licensing.Library.Core.OperationStatus;

namespace UiPath.Licensing.Library.Extended.Implementation
{
    /// <summary>
    ///     Service that updates the license state.
    /// </summary>
    internal class StartDateService
    {
        /// <summary>
        ///     Last heartbeat
        /// </summary>
        public const string LastStartDateKey = "LastStartDate";

        /// <summary>
        ///     Current start date
        /// </summary>
        public const string StartDateKey = "StartDate";

        /// <summary>
        /// 24 * 60 * 60 * 1000 = 86,400,000 milliseconds. It is stored as a long so it can be
        /// compared with Unix millisecond values.
        /// </summary>
        private const long ValidationThreshold = 24 * 60 * 60 * 1000; //24h

        public static void UpdateStartDate(IDictionary<string, string> licenseData)
        {
            // The current value is copied to LastStartDate only when a start date already exists
            // and validates. On first use the key is absent, nothing is copied and only StartDate
            // is written. For example, a StartDate of "1000" that validates becomes LastStartDate
            // "1000" before StartDate gets the current time.
            if (licenseData.ContainsKey(StartDateKey) &&
                ValidateLocalStartDate(licenseData) == OperationStatus.Ok)
                licenseData[LastStartDateKey] = licenseData[StartDateKey];

            // StartDate is overwritten every time, whether or not the copy ran.
            licenseData[StartDateKey] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString();
        }

        public static long GetStartDate(IDictionary<string, string> licenseData)
        {
            // A missing key throws KeyNotFoundException from the indexer. A value that does not
            // parse gives 0, because the result of TryParse is ignored.
            long.TryParse(licenseData[StartDateKey], out var startDate);
            return startDate;
        }


        /// <summary>
        /// Returns Ok when the difference between the two parsed values is below the threshold,
        /// otherwise StartDateTampered. Values that do not parse count as 0, and a missing
        /// StartDate key throws.
        /// </summary>
        internal static OperationStatus ValidateLocalStartDate(IDictionary<string, string> licenseData)
        {
            long.TryParse(licenseData[StartDateKey], out var startDate);
            long.TryParse(licenseData[StartDateKey], out var lastStartDate);
            if (startDate - lastStartDate < ValidationThreshold)
                return OperationStatus.Ok;

            return OperationStatus.StartDateTampered;
        }
    }
}
