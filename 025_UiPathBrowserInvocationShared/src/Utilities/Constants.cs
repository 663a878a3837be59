/*
 * Holds string constants shared across the program: query and body field names, HTTP header names
 * and values for cross-origin access and caching, cookie and token names, setting names, edition
 * names, and service and process names. Each is a const, so its value is compiled into every
 * caller, and callers in other assemblies keep the old value until they are rebuilt.
 */
namespace UiPath.BrowserInvocation.Shared.Utilities
{
    public static class Constants
    {
        public const string CONSENT_CODE = "consentCode";
        public const string ORIGIN = "Origin";
        public const string REFERER = "Referer";
        public const string UIPATH_COOKIE = "UiPathToken";
        /// <summary>
        /// Standard cross-origin response header names, spelled exactly as HTTP defines them.
        /// </summary>
        public const string ALLOW_ORIGIN = "Access-Control-Allow-Origin";
        public const string ALLOW_CREDS = "Access-Control-Allow-Credentials";
        public const string CACHE_CONTROL = "Cache-Control";
        public const string CONTENT_TYPE = "Content-Type";
        public const string APPLICATION_JSON = "application/json";
        public const string PRAGMA = "Pragma";
        public const string EXPIRES = "Expires";
        public const string NO_CACHE_NO_STORE = "no-cache, no-store, must-revalidate";
        public const string NO_CACHE = "no-cache";
        /// <summary>
        /// Kept as the string "0" rather than a number because header values are strings.
        /// </summary>
        public const string ZERO = "0";
        public const string DOMAIN = "domain";
        public const string ROBOT_NAME = "robotName";
        public const string ROBOT_PACKAGE_ID = "robotPackageId";
        public const string ROBOT_PROCESS_ID = "robotProcessId";
        public const string JOB_ID = "jobId";
        public const string PROTOCOL_NAME = "UiPath-web";
        public const string PORT = "port";
        public const string USERNAME = "username";
        public const string LISTENER_PORT = "ListenerPort";
        /// <summary>
        /// Loopback literal, so it refers only to the local machine.
        /// </summary>
        public const string LISTENER_DOMAIN = "127.0.0.1";
        public const string AUTHENTICATION_PROTOCOL = "AuthenticationProtocol";
        public const string TOKEN_EXPIRY_IN_DAYS = "TokenExpiryInDays";
        public const string COMMUNITY_EDITION = "Community";
        public const string ENTERPRISE_EDITION = "Enterprise";
        public const string APPDATA = "AppData";
        public const string USERS = "Users";
        public const string PORT_DISCOVERY_SERVICE_NAME = "UiPath RobotJS Service";
        public const string PORT_DISCOVERY_SERVICE_DESCRIPTION = "UiPath Robot JS Add-on Service";
        public const string PORT_DISCOVERY_SERVICE_ENDPOINT = "PortDiscoveryServiceEndpoint";
        /// <summary>
        /// Process names carry no file extension.
        /// </summary>
        public const string PORT_DISCOVERY_PROCESSNAME = "UiPath.RobotJS.ServiceHost";
        public const string ROBOT_INVOCATION_SERVICE_ENDPOINT = "RobotInvocationServiceEndpoint";
        public const string ROBOTAPI_PROCESSNAME = "UiPath.RobotJS.UserHost";
        /// <summary>
        /// Differs in casing from the cookie name "UiPathToken", so the two are not interchangeable
        /// wherever names are compared case-sensitively.
        /// </summary>
        public const string UIPATH_TOKEN = "uipathToken";
        public const string ALLOW_HEADERS = "Access-Control-Allow-Headers";
        public const string EXPOSE_HEADERS = "Access-Control-Expose-Headers";
        /// <summary>
        /// Matches exactly six ASCII digits: "123456" matches, while "12345", "1234567" and
        /// "12a456" do not; with default .NET Regex options, $ also accepts a single trailing
        /// newline.
        /// </summary>
        public const string CONSENT_CODE_REGEX = "^[0-9]{6}$";
        public const string SECRET = "YOUR_SECRET_HERE";
        public const string CODE = "code";
    }
}
