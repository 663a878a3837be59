using System;
using System.IO;

namespace UiPath.Shared.Configuration
{
    /// <summary>
    /// Per-user folders of the product.
    /// </summary>
    public static class UserConfiguration
    {
        /// <summary>
        /// The product's folder under the roaming application data of the current user, named as
        /// the root of this namespace.
        /// </summary>
        public static string ProductFolderForRoamingUser =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), typeof(UserConfiguration).Namespace.Split('.')[0]);

        /// <summary>
        /// The product's folder under the local application data of the current user.
        /// </summary>
        public static string ProductFolder =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), typeof(UserConfiguration).Namespace.Split('.')[0]);

        /// <summary>
        /// The default folder of the robot's logs, in the product's local folder.
        /// </summary>
        public static string LogsFolder => Path.Combine(ProductFolder, "Logs");

        /// <summary>
        /// Where the robot service keeps the logs that wait to be sent to the server, under the
        /// local application data of the user it runs as.
        /// </summary>
        public static string BatchedLogsPath =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), typeof(UserConfiguration).Namespace.Split('.')[0], "BatchedLogs");
    }
}
