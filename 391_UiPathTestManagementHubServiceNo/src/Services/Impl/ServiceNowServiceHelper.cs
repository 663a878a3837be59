namespace UiPath.TestManagementHub.ServiceNow.Connector.Services.Impl
{
    /// <summary>
    /// Service for the Service Now Connector
    /// </summary>
    public static class ServiceNowServiceHelper
    {
        /// <summary>
        /// Create URL for entity
        /// </summary>
        public static string CreateEntityUrl(string baseUrl, string className, string sysId)
        {
            // The sys id is inserted as is, with no escaping.
            return AttachBaseUrl(baseUrl, $"nav_to.do?uri=/{className}.do?sys_id={sysId}");
        }

        /// <summary>
        /// Create URL for list view
        /// </summary>
        public static string CreateViewUrl(string baseUrl, string className)
        {
            // The list view always carries a fixed filter on priority and state regardless of
            // className.
            return AttachBaseUrl(baseUrl, $"nav_to.do?uri=/{className}_list.do?sysparm_query=priority=1^stateNOT IN3,7");
        }

        private static string AttachBaseUrl(string baseUrl, string restUrl)
        {
            // Adds exactly one separator unless baseUrl already ends with a slash; a null baseUrl
            // throws.
            if (baseUrl.EndsWith("/"))
            {
                return baseUrl + restUrl;
            }
            else
                return baseUrl + "/" + restUrl;
        }
    }
}
