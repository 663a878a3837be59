/*
 * Registers a custom URL protocol so the browser can launch the protocol-handler executable from
 * the install folder. Community installs write under the current-user hive, others under local
 * machine, both at the same Software\Classes relative key. Install writes the default value, the
 * empty "URL Protocol" marker and the shell\open\command line. Uninstall deletes the whole key
 * tree, and update runs uninstall then install.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using UiPath.BrowserInvocation.Installer.Enums;

using UiPath.BrowserInvocation.Installer.Utilities;

namespace UiPath.BrowserInvocation.Installer.Implementations
{
    public class RegistryService : CustomActionsBase
    {
        public override void OnInstall(string installationPath, bool isCommunityInstallation)
        {
            RegistryType registryType = isCommunityInstallation ? RegistryType.CurrentUser : RegistryType.LocalMachine;
            var protocolHandlerRegistryKey = Constants.ProtocolHandlerRegistryKey;
            string stubPath = GetAppPath(installationPath);

            Safe(() =>
            {
                // An empty value name addresses the key's default value; a non-empty default is
                // also what OnUninstall checks before deleting.
                Set(registryType, protocolHandlerRegistryKey ?? "", "", "URL: UiPath Protocol");
                // Windows treats a key holding a "URL Protocol" value as a URL scheme handler.
                Set(registryType, protocolHandlerRegistryKey ?? "", "URL Protocol", "");
                // Windows puts the clicked URL in place of %1; both parts are quoted so spaces in
                // the install folder or URL don't split the command line.
                Set(registryType, protocolHandlerRegistryKey + @"\shell\open\command", "", "\"" + stubPath + "\" \"%1\"");
            });
        }

        public override void OnUpdate(string installationPath, bool isCommunityInstallation)
        {
            OnUninstall(installationPath, isCommunityInstallation);
            OnInstall(installationPath, isCommunityInstallation);
        }

        public override void OnUninstall(string installationPath, bool isCommunityInstallation)
        {
            RegistryType registryType = isCommunityInstallation ? RegistryType.CurrentUser : RegistryType.LocalMachine;

            Safe(() =>
            {
                // Get reads the default value because name is null; if the key is missing or that
                // value is empty, nothing is deleted.
                if (!string.IsNullOrEmpty(Get<string>(registryType, Constants.ProtocolHandlerRegistryKey)))
                {
                    Delete(registryType, Constants.ProtocolHandlerRegistryKey, true);
                }
            });
        }

        /// <summary>
        /// GetValue already traps its own errors, so this catch only covers GetKey throwing for an
        /// unknown RegistryType.
        /// </summary>
        private T? Get<T>(RegistryType type, string key, string? name = null)
        {
            try
            {
                return GetValue<T>(GetKey(type), key, name);
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
            }

            return default;
        }

        private bool Set<T>(RegistryType type, string key, string name, T value)
        {
            try
            {
                var registryValueKind = GetValueKind<T>();
                var registryKey = GetKey(type);

                // CreateSubKey opens an existing key or creates it with any missing parents, so
                // writing the same values again overwrites them.
                var subKey = registryKey.CreateSubKey(key);

                subKey.SetValue(name, value, registryValueKind);

                return true;
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// recursive selects DeleteSubKeyTree, which also removes child keys such as
        /// shell\open\command; the false argument means a missing key is not an error.
        /// </summary>
        private bool Delete(RegistryType type, string key, bool recursive = false)
        {
            try
            {
                var registryKey = GetKey(type);

                if (!recursive)
                {
                    registryKey.DeleteSubKey(key, false);
                }
                else
                {
                    registryKey.DeleteSubKeyTree(key, false);
                }

                return true;
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Returns default when the subkey is absent (OpenSubKey gives null) or when the stored
        /// value is not a T, e.g. a DWORD read as string.
        /// </summary>
        private T? GetValue<T>(RegistryKey baseKey, string subkey, string? name = null)
        {
            try
            {
                using var registrySubKey = baseKey.OpenSubKey(subkey);
                if (registrySubKey?.GetValue(name) is T typedValue)
                {
                    return typedValue;
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
            }

            return default;
        }

        /// <summary>
        /// Maps int to DWord, long to QWord, byte[] to Binary and string[] to MultiString. Other
        /// arrays throw; every non-array type, such as the strings written here, is stored as
        /// String.
        /// </summary>
        private static RegistryValueKind GetValueKind<T>()
        {
            var type = typeof(T);

            if (type == typeof(int))
            {
                return RegistryValueKind.DWord;
            }

            if (type == typeof(long))
            {
                return RegistryValueKind.QWord;
            }

            if (type.IsArray)
            {
                if (type == typeof(byte[]))
                {
                    return RegistryValueKind.Binary;
                }

                if (type == typeof(string[]))
                {
                    return RegistryValueKind.MultiString;
                }
            }

            return type.IsArray ? throw new ArgumentException("Can not determine RegistryValueKind", typeof(T).ToString()) : RegistryValueKind.String;
        }

        /// <summary>
        /// Unlisted enum values throw, which Get, Set and Delete catch and trace.
        /// </summary>
        private static RegistryKey GetKey(RegistryType registryType) => registryType switch
        {
            RegistryType.LocalMachine => Registry.LocalMachine,
            RegistryType.CurrentUser => Registry.CurrentUser,
            RegistryType.ClassesRoot => Registry.ClassesRoot,
            _ => throw new NotImplementedException(),
        };

        /// <summary>
        /// "C:\App" and "C:\App\" both become "C:\App\&lt;SubFolder&gt;\&lt;protocol handler
        /// exe&gt;".
        /// </summary>
        private string GetAppPath(string installationPath)
        {
            return !installationPath.EndsWith(@"\") ? installationPath + @"\" + Constants.SubFolder + @"\" + Constants.ProtocolHandlerExe : installationPath + Constants.SubFolder + @"\" + Constants.ProtocolHandlerExe;
        }
    }
}
