using System;
using System.Configuration;
using UiPath.Core.Authorization;
using UiPath.Core.Caching;

namespace UiPath.Core
{
    /// <summary>
    /// All of the reader settings for the application.
    /// </summary>
    public static class ConfigurationReader
    {
        #region Helper Method
        /// <summary>
        /// Reads the kye.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>System.String.</returns>
        private static string ReadKey(string key)
        {
            // Returns null when the key is absent from appSettings.
            return ConfigurationManager.AppSettings[key];
        }

        /// <summary>
        /// Reads the bool.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="defaultValue">if set to <c>true</c> [default value].</param>
        /// <returns>System.Boolean.</returns>
        private static bool ReadBool(string key, bool defaultValue = false)
        {
            // A missing or unparsable value gives the default; "True" and "true" both parse.
            bool result;
            return !bool.TryParse(ReadKey(key), out result) ? defaultValue : result;
        }

        /// <summary>
        /// Reads the int.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>System.Int32.</returns>
        private static int ReadInt(string key, int defaultValue)
        {
            // A missing or non-numeric value, or one outside the Int32 range, gives the default.
            int result;
            return !int.TryParse(ReadKey(key), out result) ? defaultValue : result;
        }
        #endregion

        /// <summary>
        /// Gets the google authentication settings from the configuration settings.
        /// </summary>
        /// <value>The google authentication settings.</value>
        public static GoogleAuthSettings GoogleAuthSettings
        {
            // A new object is built and appSettings is read again on every access.
            get
            {
                return new GoogleAuthSettings
                {
                    Enabled = ReadBool("ExternalAuth.Google.Enabled"),
                    ClientId = ReadKey("ExternalAuth.Google.ClientId"),
                    ClientSecret = ReadKey("ExternalAuth.Google.ClientSecret")
                };
            }
        }

        /// <summary>
        /// Gets the WindowsAuthSettings from the configuration settings.
        /// </summary>
        /// <value>The windows authentication settings.</value>
        public static WindowsAuthSettings WindowsAuthSettings
        {
            // Built anew on each access; AutoLogin is false unless its key is set to true.
            get
            {
                return new WindowsAuthSettings
                {
                    Enabled = ReadBool("WindowsAuth.Enabled"),
                    Domain = ReadKey("WindowsAuth.Domain"),
                    AutoLogin = ReadBool("WindowsAuth.AutoLogin.Enabled")
                };
            }
        }
        /// <summary>
        /// Gets the accepted root urls from configuration settings.
        /// </summary>
        /// <value>The accepted root urls.</value>
        public static string AcceptedRootUrls => ReadKey("AcceptedRootUrls");

        /// <summary>
        /// Gets a value indicating whether gets [may register tenants] from configuration settings.
        /// </summary>
        /// <value><c>true</c> if [may register tenants]; otherwise, <c>false</c>.</value>
        public static bool MayRegisterTenants => ReadBool("Tenant.Registration.Enabled");

        /// <summary>
        /// Gets the send email alerts value from configuration settings.
        /// </summary>
        /// <value><c>true</c> if [send email alerts]; otherwise, <c>false</c>.</value>
        public static bool SendEmailAlerts => ReadBool("Alerts.Email.Enabled");

        /// <summary>
        /// Gets the cookie expiration time from the settings.
        /// </summary>
        /// <value>The authentication cookie expire.</value>
        public static int AuthCookieExpire => ReadInt("Auth.Cookie.Expire", 60);

        /// <summary>
        /// Gets a value indicating whether we should use SqlServer as a message bus.
        /// </summary>
        /// <value><c>true</c> if [use SQL server scaleout]; otherwise, <c>false</c>.</value>
        public static bool UseSqlServerScaleout => ReadBool("LoadBalancer.UseSqlServer");


        /// <summary>
        /// Gets a value indicating whether [use redis scaleout].
        /// </summary>
        /// <value><c>true</c> if [use redis scaleout]; otherwise, <c>false</c>.</value>
        public static bool UseRedisScaleout => ReadBool("LoadBalancer.UseRedis");

        /// <summary>
        /// Gets the redis settings.
        /// </summary>
        /// <value>The redis settings.</value>
        public static RedisSettings RedisSettings
        {
            // If the port key is missing or invalid, Port is 0.
            get
            {
                return new RedisSettings
                {
                    Server = ReadKey("LoadBalancer.Redis.Server"),
                    Port = ReadInt("LoadBalancer.Redis.Port", 0),
                    Password = ReadKey("LoadBalancer.Redis.Password")
                };
            }
        }

        /// <summary>
        /// Gets a value indicating whether [disable background jobs].
        /// </summary>
        /// <value><c>true</c> if [disable background jobs]; otherwise, <c>false</c>.</value>
        public static bool DisableBackgroundJobs => ReadBool("LoadBalancer.DisableBackgroundJobs");

        /// <summary>
        /// Gets the edition name of the installation ("Community" for the community edition).
        /// </summary>
        public static string Edition => ReadKey("Edition");

        /// <summary>
        /// Gets the folder of the activities feed, relative to the application when it starts with "~".
        /// </summary>
        public static string ActivitiesFolderPath => ReadKey("NuGet.Activities.Path") ?? "~/Activities";

        /// <summary>
        /// Gets the folder of the tenants' package feeds, relative to the application when it starts with "~".
        /// </summary>
        public static string PackagesFolderPath => ReadKey("NuGet.Packages.Path") ?? "~/Packages";

        /// <summary>
        /// Gets a value indicating whether the package feeds watch their folders for changes.
        /// </summary>
        public static bool EnableFileSystemMonitoring => ReadBool("NuGet.FileSystemMonitoring.Enabled");

        /// <summary>
        /// Gets a value indicating whether the package feeds write to the log.
        /// </summary>
        public static bool EnableNugetServerLogging => ReadBool("NuGet.Logging.Enabled");
    }
}
