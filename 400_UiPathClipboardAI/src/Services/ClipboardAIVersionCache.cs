/*
 * Stores the last known app version as a string value under a fixed key in the current user's
 * registry hive, so a later run can read back which version ran before; both methods log a warning
 * on failure and return false instead of throwing.
 */
using Microsoft.Win32;
using System;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.UIAutomationNext.Logger;

namespace UiPath.ClipboardAI.Services;

internal class ClipboardAIVersionCache : IClipboardAIVersionCache
{
    private const string RegistryLocation = "Software\\UiPath";

    private const string RegistryKeyName = "LastClipboardAIVersion";

    private readonly ITaggedLogger _logger;

    public ClipboardAIVersionCache(ITaggedLoggerFactory loggerFactory)
    {
        _logger = loggerFactory.Create<ClipboardAIVersionCache>();
    }

    /// <summary>
    /// Returns false when the key is missing, the value is absent or not a string, or registry
    /// access throws; the out value is then null.
    /// </summary>
    public bool TryGet(out string lastClipboardAIVersion)
    {
        lastClipboardAIVersion = null;
        try
        {
            using var registryKey = Registry.CurrentUser.OpenSubKey("Software\\UiPath");
            if (registryKey == null)
            {
                _logger.Warning?.Write("The registry location does not exist.");
                return false;
            }

            lastClipboardAIVersion = registryKey.GetValue("LastClipboardAIVersion") as string;
            return lastClipboardAIVersion != null;
        }
        catch (Exception ex)
        {
            _logger.Warning?.Write("An error occurred while accessing the registry: " + ex.Message);
            return false;
        }
    }

    public bool TrySet(string lastClipboardAIVersion)
    {
        try
        {
            // CreateSubKey opens the key if it exists and creates it otherwise, so the first write
            // also sets up the key.
            using var registryKey = Registry.CurrentUser.CreateSubKey("Software\\UiPath", writable: true);
            registryKey.SetValue("LastClipboardAIVersion", lastClipboardAIVersion);
            return true;
        }
        catch (Exception ex)
        {
            _logger.Warning?.Write("An error occurred while accessing the registry: " + ex.Message);
            return false;
        }
    }
}
