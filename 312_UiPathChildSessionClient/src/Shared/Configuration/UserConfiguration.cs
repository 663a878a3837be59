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
    }
}
