using Microsoft.Win32;
using UiPath.Common.Resources;

namespace UiPath.Common.Validations
{
    public class EdgeValidator
    {
        private const string EdgeAppPathKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\msedge.exe";

        /// <summary>
        /// The Chromium-based Edge registers its program path for the machine or for the user;
        /// the older Edge does not.
        /// </summary>
        public bool IsEdgeChromiumInstalled(ref LocalizedString errorMessage)
        {
            if (HasAppPath(Registry.LocalMachine) || HasAppPath(Registry.CurrentUser))
            {
                errorMessage = LocalizedString.EmptyString;
                return true;
            }

            errorMessage = Strings.EdgeMissing;
            return false;
        }

        private static bool HasAppPath(RegistryKey root)
        {
            using (var key = root.OpenSubKey(EdgeAppPathKey))
            {
                return !string.IsNullOrEmpty(key?.GetValue(null) as string);
            }
        }
    }
}
