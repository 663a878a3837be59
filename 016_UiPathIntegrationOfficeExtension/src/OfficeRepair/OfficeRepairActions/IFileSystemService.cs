/*
 * File operations for the repair code: write text to a path, test whether it exists, delete it.
 */
namespace UiPath.Integration.OfficeExtensions.OfficeRepair.OfficeRepairActions
{
    internal interface IFileSystemService
    {
        void WriteToFile( string path, string content );
        bool Exists( string path );
        void Delete( string path );
    }
}
