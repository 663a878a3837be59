/*
 * Declares a cache that returns stored JSON content, with an optional TimeSpan limit, and saves
 * new content.
 */
using System;
using Newtonsoft.Json.Linq;

namespace UiPath.Activities.RuntimeGovernance
{
    internal interface ICache
    {
        JObject TryGetContent(TimeSpan? maxTimeSinceDownload = null);
        void Save(JObject content);
    }
}
