namespace UiPath.Shared.RequestHandling
{
    /// <summary>
    /// Sends each request to the address that the connection's rewrite rules give: a request whose URL
    /// starts with a rule's key goes to the rule's value instead.
    /// </summary>
    public class RewriteUrlsHandler : DelegatingHandler
    {
        private static volatile IReadOnlyDictionary<string, string> _rules = new Dictionary<string, string>();

        public RewriteUrlsHandler(HttpMessageHandler innerHandler) : base(innerHandler)
        {
        }

        /// <summary>
        /// Replaces the rules of every handler; null clears them.
        /// </summary>
        public static void SetRules(Dictionary<string, string> rules) =>
            _rules = rules == null ? new Dictionary<string, string>() : new Dictionary<string, string>(rules);

        public static Uri Rewrite(Uri uri)
        {
            var url = uri.ToString();
            foreach (var rule in _rules)
            {
                if (url.StartsWith(rule.Key, StringComparison.OrdinalIgnoreCase))
                {
                    return new Uri(rule.Value + url.Substring(rule.Key.Length));
                }
            }
            return uri;
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            request.RequestUri = Rewrite(request.RequestUri);
            return base.SendAsync(request, cancellationToken);
        }
    }

    /// <summary>
    /// The handler of the server connection's HTTP client.
    /// </summary>
    public sealed class OrchestratorHttpHandler : RewriteUrlsHandler
    {
        /// <summary>How long a call to the server may take.</summary>
        public static readonly System.TimeSpan DefaultTimeout = System.TimeSpan.FromSeconds(100);

        public OrchestratorHttpHandler(HttpMessageHandler innerHandler) : base(innerHandler)
        {
        }
    }
}
