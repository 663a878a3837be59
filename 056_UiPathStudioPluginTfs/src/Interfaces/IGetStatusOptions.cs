namespace UiPath.Studio.Plugin.Tfs.Interfaces
{
    /// <summary>
    /// Whether a status read asks the server and whether it bypasses the cache.
    /// </summary>
    public interface IGetStatusOptions
    {
        bool FetchServerStatus { get; }

        bool RefreshCache { get; }
    }

    public class GetStatusOptions : IGetStatusOptions
    {
        public bool FetchServerStatus { get; set; }

        public bool RefreshCache { get; set; }
    }
}
