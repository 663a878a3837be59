using System;

namespace UiPath.Studio.DataBaseServer.Shared
{
    public static class DataBaseServerUtils
    {
        /// <summary>How long a user of the database waits to hold it alone before giving up.</summary>
        public static readonly TimeSpan ExclusiveAccessTimeout = TimeSpan.FromMinutes(5);
    }
}
