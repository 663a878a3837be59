using System;
using System.IO;

namespace UiPath.Shared.Configuration
{
    internal static class UserConfiguration
    {
        /// <summary>
        /// The product's folder under the local application data of the current user, named as
        /// the root of this namespace.
        /// </summary>
        public static string ProductFolder =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), typeof(UserConfiguration).Namespace.Split('.')[0]);
    }
}
