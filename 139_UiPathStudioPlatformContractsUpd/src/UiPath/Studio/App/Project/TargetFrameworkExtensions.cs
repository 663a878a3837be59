using System;
using UiPath.Shared;

namespace UiPath.Studio.App.Project
{
    public static class TargetFrameworkExtensions
    {
        /// <summary>
        /// The framework's short NuGet name, as package folders name it (e.g. "net6.0").
        /// </summary>
        public static string Moniker(this TargetFramework targetFramework)
        {
            switch (targetFramework)
            {
                case TargetFramework.Legacy:
                case TargetFramework.NetFramework:
                    return "net461";
                case TargetFramework.Windows:
                    return "net6.0-windows7.0";
                case TargetFramework.Portable:
                case TargetFramework.Net6:
                    return "net6.0";
                case TargetFramework.Net5:
                    return "net5.0";
                default:
                    throw new ArgumentOutOfRangeException(nameof(targetFramework), targetFramework, null);
            }
        }
    }
}
