using System.Threading;

namespace UiPath.Studio.DataBaseServer.Shared.Services
{
    /// <summary>
    /// How one call to the database server runs.
    /// </summary>
    public class DataBaseServiceCallArgs
    {
        public CancellationToken CancellationToken { get; set; }
    }
}
