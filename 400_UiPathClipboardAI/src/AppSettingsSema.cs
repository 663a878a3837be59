/*
 * Builds the app's folder paths under roaming application data from the product name. When the
 * roaming .settings folder is absent, it copies the .auth, .cache and .settings subfolders between
 * an older folder under local application data and the roaming folder.
 */
using System.IO;

using UiPath.ClipboardAI.Services;
using UiPath.UIAutomationNext.Services;

namespace UiPath.ClipboardAI;

/// <summary>
/// Provides Sema specific app settings.
/// </summary>
internal static class AppSettingsSema
{
    private static readonly FileSystemService s_fileSystemService = new ();
    /// <summary>
    /// The product name is read once at type initialization and used to build both folder names,
    /// the integrated one being the name plus " Integrated".
    /// </summary>
    private static readonly string s_productName = new SemaApplicationNameProvider().Name;

    /// <summary>
    /// Returns the directory path of the current app.
    /// </summary>
    public static string GetFolderPath()
    {
        return GetFolderPathInternal(s_productName);
    }

    /// <summary>
    /// Returns the directory path of the current integrated app.
    /// </summary>
    public static string GetIntegratedFolderPath()
    {
        return GetFolderPathInternal($"{s_productName} Integrated");
    }

    private static string GetFolderPathInternal(string productName)
    {
        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), productName);
    }

    private static string GetOldFolderPathInternal(string appDataPath)
    {
        return Path.Combine(appDataPath, "UiPath", "SemanticCopyPaste");
    }

    internal static void EnsureRoamingFolder()
    {
        string pathToTarget = GetFolderPath();

        // An existing roaming .settings folder counts as already set up, so the copy is skipped; a
        // missing old folder also ends the method.
        if (s_fileSystemService.DirectoryExists(Path.Combine(pathToTarget, ".settings")))
            return;

        string path = GetOldFolderPathInternal(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
        // check if folder exists
        if (!s_fileSystemService.DirectoryExists(path))
            return;

        TryMigrateLocalAppDataFolders(pathToTarget, path);
    }

    /// <summary>
    /// As called from EnsureRoamingFolder, path receives the roaming folder and pathToTarget the
    /// old local folder. Each subfolder is attempted independently and the results are not checked.
    /// </summary>
    private static void TryMigrateLocalAppDataFolders(string path, string pathToTarget)
    {
        var foldersToCopy = new [] {
            ".auth",
            ".cache",
            ".settings",
        };

        foreach (string folderName in foldersToCopy)
            s_fileSystemService.TryCopyAllFiles(Path.Combine(pathToTarget, folderName), Path.Combine(path, folderName));
    }
}
