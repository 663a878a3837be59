using System;

namespace UiPath.Bootstrapper.UI.Extensions
{
    public static class VersionExtensions
    {
        public enum FieldCount
        {
            FIRST_TWO_FIELDS = 2,
            FIRST_THREE_FIELDS = 3,
            ALL_FIELDS = 4
        }

        /// <summary>
        /// The version cut to its first fields; a missing field counts as 0.
        /// </summary>
        public static Version ToVersionByFieldCount(this Version version, FieldCount fieldCount)
        {
            switch (fieldCount)
            {
                case FieldCount.FIRST_TWO_FIELDS:
                    return new Version(version.Major, version.Minor);
                case FieldCount.FIRST_THREE_FIELDS:
                    return new Version(version.Major, version.Minor, Math.Max(version.Build, 0));
                default:
                    return new Version(version.Major, version.Minor, Math.Max(version.Build, 0), Math.Max(version.Revision, 0));
            }
        }
    }
}
