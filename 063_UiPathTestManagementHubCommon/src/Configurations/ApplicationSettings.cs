using System;
using System.IO;

namespace UiPath.TestManagementHub.Common.Configurations;

/// <summary>
/// Machine-wide folders of the installation: its data folder and, inside it, the local
/// attachment storage.
/// </summary>
public static class ApplicationSettings
{
    public static string ApplicationDataPath { get; } =
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "UiPathTestManager");

    public static string StoragePath { get; } = Path.Combine(ApplicationDataPath, "Storage");
}
