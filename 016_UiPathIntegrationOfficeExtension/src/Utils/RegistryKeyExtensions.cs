/*
 * Builds a child key's full path; for example, key HKEY_CURRENT_USER\Software with name X gives
 * HKEY_CURRENT_USER\Software\X.
 */
namespace UiPath.Integration.OfficeExtensions.Utils
{
    internal static class RegistryKeyExtensions
    {
        public static string GetFullKeyName(this IRegistryKey folderKey, string keyName)
        {
            return $"{folderKey.Name}\\{keyName}";
        }
    }
}
