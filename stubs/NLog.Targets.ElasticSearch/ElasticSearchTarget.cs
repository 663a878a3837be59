// Stand-in for the NLog search-server target (NLog.Targets.ElasticSearch, not served here): the
// connection settings of the target, which part 402 reads to query the logs back; it writes nothing.
namespace NLog.Targets.ElasticSearch
{
    [Target("ElasticSearch")]
    public class ElasticSearchTarget : Target
    {
        public string Uri { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public bool DisableAutomaticProxyDetection { get; set; }

        public bool DisablePing { get; set; }

        public bool EnableHttpCompression { get; set; }
    }
}
