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

        /// <summary>The cache of the server's policy; the profile key and ".cache" are added to it.</summary>
        public static string RoboticsOpsLocalGoveranceFilePath => Path.Combine(ProductFolder, "RoboticsOpsGovernance");

        /// <summary>Where the first export dialog opens.</summary>
        public static string LocalGovernanceOutputFilePath => Path.Combine(ProductFolder, "Governance.config");

        public static string LocalRoboticsOpsGovernanceOutputFilePath => Path.Combine(ProductFolder, "Governance.zip");
    }
}
