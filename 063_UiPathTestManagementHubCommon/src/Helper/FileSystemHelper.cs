using System.IO;
using System.IO.Compression;

namespace UiPath.TestManagementHub.Common.Helper;

/// <summary>
/// File and folder work of the temporary folders that long jobs (project export and import) write.
/// Deleting a path that doesn't exist, or a null path, does nothing.
/// </summary>
public static class FileSystemHelper
{
    /// <summary>
    /// Creates the folder; with isOverwritten an existing folder is deleted first, with its content.
    /// </summary>
    public static void CreateDirectory(this string path, bool isOverwritten = false)
    {
        if (isOverwritten && Directory.Exists(path))
            Directory.Delete(path, true);
        Directory.CreateDirectory(path);
    }

    /// <summary>
    /// Writes the text to the file, creating its folder when needed and replacing an earlier file.
    /// </summary>
    public static void WriteFile(this string filePath, string content)
    {
        var directory = Path.GetDirectoryName(filePath);
        if (!string.IsNullOrEmpty(directory))
            Directory.CreateDirectory(directory);
        File.WriteAllText(filePath, content);
    }

    public static void DeleteDirectory(string? path)
    {
        if (!string.IsNullOrEmpty(path) && Directory.Exists(path))
            Directory.Delete(path, true);
    }

    public static void DeleteFile(string? path)
    {
        if (!string.IsNullOrEmpty(path) && File.Exists(path))
            File.Delete(path);
    }

    /// <summary>
    /// Zips the folder's content (without the folder itself) into the file, replacing an earlier one.
    /// </summary>
    public static string CreateZip(string sourceDirectory, string zipFilePath)
    {
        DeleteFile(zipFilePath);
        ZipFile.CreateFromDirectory(sourceDirectory, zipFilePath, CompressionLevel.Optimal, includeBaseDirectory: false);
        return zipFilePath;
    }

    public static Task<byte[]> ReadAllBytes(string path) => File.ReadAllBytesAsync(path);
}

/// <summary>
/// Sizes in bytes written for people: "512 B", "1.5 KB", "2.25 MB".
/// </summary>
public static class FileSizeHelper
{
    private static readonly string[] Units = { "B", "KB", "MB", "GB", "TB" };

    public static string GetSize(long bytes, int decimals)
    {
        double size = bytes;
        var unit = 0;
        while (size >= 1024 && unit < Units.Length - 1)
        {
            size /= 1024;
            unit++;
        }
        return $"{Math.Round(size, decimals).ToString(System.Globalization.CultureInfo.InvariantCulture)} {Units[unit]}";
    }
}
