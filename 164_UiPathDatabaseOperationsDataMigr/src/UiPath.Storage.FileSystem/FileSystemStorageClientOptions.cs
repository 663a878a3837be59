using UiPath.Storage.Client;

namespace UiPath.Storage.FileSystem
{
    /// <summary>
    /// Settings of the file-system storage, from a connection string such as "RootPath=/data/storage",
    /// or a bare folder path.
    /// </summary>
    public class FileSystemStorageClientOptions
    {
        public string RootPath { get; set; }

        public static FileSystemStorageClientOptions Parse(string connectionString) =>
            new FileSystemStorageClientOptions { RootPath = connectionString.Contains('=') ? new ConnectionStringParser(connectionString).GetValue("RootPath") : connectionString };
    }
}
