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

        public static ComAppOptions None { get; } = new ComAppOptions(0);

        public int CachePeriod { get; }

        public static ComAppOptions WithCache(int cachePeriod) => new ComAppOptions(cachePeriod < 0 ? 0 : cachePeriod);
    }
}
