using UiPath.Storage.Client;

namespace UiPath.Storage.FileSystem
{
    /// <summary>
    /// Settings of the file-system storage, from a connection string such as "RootPath=/data/storage".
    /// </summary>
    public class FileSystemStorageClientOptions
    {
        public string RootPath { get; set; }

        public static FileSystemStorageClientOptions Parse(string connectionString) =>
            new FileSystemStorageClientOptions { RootPath = new ConnectionStringParser(connectionString).GetValue("RootPath") };
    }
}
