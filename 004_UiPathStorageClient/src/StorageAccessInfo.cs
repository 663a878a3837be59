/*
 * Holds what an access-info call returns: a URI, a verb and a header map that starts empty.
 */
using System.Collections.Generic;

namespace UiPath.Storage.Client
{
    public sealed class StorageAccessInfo
    {
        public string Uri { get; set; }

        public string Verb { get; set; }
        
        public Dictionary<string, string> Headers { get; } = new Dictionary<string, string>();
    }
}
