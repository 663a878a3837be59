/*
 * Holds robot license counts per robot type, an expiry given in Unix seconds and two flags. It
 * answers the count for a given type and whether the license has lapsed.
 */
using System;
using UiPath.Core.Enums;
using UiPath.Core.Extensions;

namespace UiPath.Core.Model.License
{
    public class LicenseModel
    {
        public long Attended { get; set; }

        public long Unattended { get; set; }

        public long Free { get; set; }

        public long Dev { get; set; }

        public long ExpireDate { get; set; }

        public bool Unregistred { get; set; }

        public bool Concurrent { get; set; }

        /// <summary>
        /// NonProduction maps to Free and Development maps to Dev. Any other RobotType value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public long GetCountForRobotType(RobotType type)
        {
            switch (type)
            {
                case RobotType.Attended:
                    return Attended;
                case RobotType.Unattended:
                    return Unattended;
                case RobotType.NonProduction:
                    return Free;
                case RobotType.Development:
                    return Dev;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        /// <summary>
        /// Compares the expiry with the current UTC time in Unix seconds. For example, an
        /// ExpireDate of 1000 counts as expired once the clock passes second 1000, and 0 is always
        /// expired.
        /// </summary>
        public bool IsExpired => ExpireDate < DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }
}
