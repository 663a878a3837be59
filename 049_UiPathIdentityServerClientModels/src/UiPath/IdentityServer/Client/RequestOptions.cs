using System.Collections.Generic;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// What one request carries: path, query and header parameters, the body and the accepted
    /// status codes.
    /// </summary>
    public class RequestOptions
    {
        public Dictionary<string, string> PathParameters { get; set; } = new Dictionary<string, string>();

        public Multimap<string, string> QueryParameters { get; set; } = new Multimap<string, string>();

        public Multimap<string, string> HeaderParameters { get; set; } = new Multimap<string, string>();

        public object Data { get; set; }

        public List<int> ResponseStatusCodes { get; set; }
    }
}
