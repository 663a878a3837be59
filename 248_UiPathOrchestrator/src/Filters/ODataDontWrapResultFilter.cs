using System;
using Abp.Web.Results.Filters;

namespace UiPath.Orchestrator.Filters
{
    /// <summary>
    /// The answers of the OData route ("odata/...") go out as the OData formatters write them (the
    /// metadata document, the service document, the entity sets), not in the framework's wrapper;
    /// its errors stay as the framework's configuration says.
    /// </summary>
    public class ODataDontWrapResultFilter : IWrapResultFilter
    {
        public bool HasFilterForWrapOnSuccess(string url, out bool wrapOnSuccess)
        {
            wrapOnSuccess = false;
            return ("/" + new Uri(url).AbsolutePath.Trim('/') + "/").Contains("/odata/", StringComparison.OrdinalIgnoreCase);
        }

        public bool HasFilterForWrapOnError(string url, out bool wrapOnError)
        {
            wrapOnError = false;
            return false;
        }
    }
}
