namespace UiPath.Excel.Helpers.ComApp
{
    /// <summary>
    /// How long a shared application stays alive after its last user released it, in milliseconds;
    /// 0 closes it at once.
    /// </summary>
    public sealed class ComAppOptions
    {
        private ComAppOptions(int cachePeriod)
        {
            CachePeriod = cachePeriod;
        }

        public static ComAppOptions None => new ComAppOptions(0);

        public int CachePeriod { get; }

        /// <summary>
        /// Whether an Excel started for these options is ended with this process (the default);
        /// off, it stays open after the robot ends.
        /// </summary>
        public bool KillOnJobClose { get; set; } = true;

        public static ComAppOptions WithCache(int cachePeriod) => new ComAppOptions(cachePeriod < 0 ? 0 : cachePeriod);
    }
}
