using NuGet.Configuration;

namespace UiPath.NuGet
{
    public static class Utils
    {
        /// <summary>
        /// The settings NuGet itself reads: the user's configuration file and the machine-wide ones.
        /// </summary>
        public static ISettings DefaultSettings() => Settings.LoadDefaultSettings(root: null);
    }
}
