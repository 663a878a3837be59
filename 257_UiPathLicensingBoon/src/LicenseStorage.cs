/*
 * Stores license bytes on disk at paths given by a location provider, and keeps a backup named
 * copy_license.dat in the same folder so a change can be rolled back. Loading and deleting walk
 * the provider's locations until a file exists, while saving writes to the current policy
 * location. A caller takes a backup with CopyLicenseData and keeps the folder it returns. It later
 * passes that folder to RevertLicenseData to restore the backup, or to DeleteCopyLicenseData to
 * discard it.
 */
using System;
using System.IO;
using System.IO.Abstractions;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Core.Licensing;
using UiPath.Licensing.Library.Core;
using UiPath.Licensing.Library.Extended;

namespace UiPath.Licensing.Boon
{
    public class LicenseStorage : ILicenseStorage, ILicensePersistService
    {
        /// <summary>
        /// Delete attempts. With the 1000 ms wait after each failed try, a file that stays locked
        /// takes about 5 s before DeleteLicenseFile gives up without throwing.
        /// </summary>
        private const int MaxRetries = 5;

        private static readonly TimeSpan WaitMillis = TimeSpan.FromMilliseconds(1000);

        private readonly ILocationProvider _locationProvider;

        private readonly ILicenseLibraryLogger _logger;

        private readonly IFileSystem _fileSystem;

        /// <summary>
        /// Count 1, max 1: acts as a per-instance lock so the file operations in Save, Copy and
        /// Revert never overlap; other instances and processes are not covered.
        /// </summary>
        private readonly SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Uses the real disk and builds its own LocationProvider; the internal constructor lets
        /// callers inject both instead.
        /// </summary>
        public LicenseStorage(ILicenseLibraryLogger logger)
        {
            this._fileSystem = new FileSystem();
            this._locationProvider = new LocationProvider(this._fileSystem, logger);
            this._logger = logger;
        }

        internal LicenseStorage(IFileSystem fileSystem, ILocationProvider locationProvider, ILicenseLibraryLogger logger)
        {
            this._fileSystem = fileSystem;
            this._locationProvider = locationProvider;
            this._logger = logger;
        }
        /// <summary>
        /// Asks for the policy path again after each CanMoveToNext that returns true, stopping at
        /// the first path that exists or when no next location is reported. The last path is read
        /// whether or not it exists, so a missing file surfaces as the read's exception.
        /// </summary>
        public async Task<byte[]> LoadLicenseDataAsync()
        {
            var file = this._locationProvider.FilePathByPolicy;
            while (!this._fileSystem.File.Exists(file) && this._locationProvider.CanMoveToNext())
            {
                file = this._locationProvider.FilePathByPolicy;
            }

            return this._fileSystem.File.ReadAllBytes(file);
        }

        public async Task SaveLicenseDataAsync(byte[] rawData, LicenseStorageType type)
        {
            string location = this._locationProvider.FilePathByPolicy;
            try
            {
                await this._semaphoreSlim.WaitAsync();

                string folderPath = this._locationProvider.FolderPathByPolicy;
                // Creates the folder on first save so the write below has a target.
                if (!this._fileSystem.Directory.Exists(folderPath))
                {
                    this._fileSystem.Directory.CreateDirectory(folderPath);
                }

                switch (type)
                {
                    // Temporary data goes to copy_license.dat in the policy folder, the same file
                    // that CopyLicenseData fills and RevertLicenseData restores from.
                    case LicenseStorageType.Temporary:
                        this._fileSystem.File.WriteAllBytes(CopyFilePath(folderPath), rawData);
                        break;
                    default:
                        this._fileSystem.File.WriteAllBytes(location, rawData);
                        break;
                }
            }
            finally
            {
                this._semaphoreSlim.Release();
            }
        }

        public async Task DeleteLicenseFile()
        {
            string file = this._locationProvider.FilePathByPolicy;
            while (!this._fileSystem.File.Exists(file) && this._locationProvider.CanMoveToNext())
            {
                file = this._locationProvider.FilePathByPolicy;
            }

            // When no location holds the file, there is nothing to delete and no error is raised.
            if (!this._fileSystem.File.Exists(file))
            {
                return;
            }

            for (int i = 0; i < MaxRetries; i++)
            {
                try
                {
                    this._fileSystem.File.Delete(file);
                    return;
                }
                catch (IOException e)
                {
                    // Only IOException is retried: it is logged, then the loop waits and tries
                    // again, so other exceptions escape at once.
                    this._logger.Error(nameof(DeleteLicenseFile), e);
                }

                await Task.Delay(WaitMillis);
            }
        }

        /// <summary>
        /// Overwrites any earlier backup. An IOException is logged and swallowed and the folder is
        /// still returned, so the result doesn't show whether the backup exists.
        /// </summary>
        public string CopyLicenseData()
        {
            string currentPath = this._locationProvider.FolderPathByPolicy;
            // Built from the folder and the file name rather than FilePathByPolicy, so the source
            // and the backup sit in the same folder.
            string filePath = Path.Combine(currentPath, this._locationProvider.LicenseFileName);
            string licenseCopyFilePath = CopyFilePath(currentPath);

            try
            {
                this._semaphoreSlim.Wait();
                this._fileSystem.File.Copy(filePath, licenseCopyFilePath, overwrite: true);
            }
            catch (IOException e)
            {
                this._logger.Error("Copy License Error: ", e);
            }
            finally
            {
                this._semaphoreSlim.Release();
            }

            return currentPath;
        }

        public void DeleteCopyLicenseData(string licenseFolderPath)
        {
            // A null or blank folder is a no-op, as is a missing backup file below.
            if (String.IsNullOrWhiteSpace(licenseFolderPath))
            {
                return;
            }

            string filePath = CopyFilePath(licenseFolderPath);
            if (!this._fileSystem.File.Exists(filePath))
            {
                return;
            }

            try
            {
                this._fileSystem.File.Delete(filePath);
            }
            catch (IOException e)
            {
                this._logger.Error("Delete CopyLicense Error: ", e);
            }
        }

        /// <summary>
        /// Copies the backup over the license file in the given folder and leaves the backup in
        /// place. A blank folder or a missing backup is a silent no-op, and an IOException is
        /// logged.
        /// </summary>
        public void RevertLicenseData(string licenseFolderPath)
        {
            if (String.IsNullOrWhiteSpace(licenseFolderPath))
            {
                return;
            }

            string licenseFilePath = Path.Combine(licenseFolderPath, this._locationProvider.LicenseFileName);
            string licenseCopyFilePath = CopyFilePath(licenseFolderPath);
            if (!this._fileSystem.File.Exists(licenseCopyFilePath))
            {
                return;
            }

            try
            {
                this._semaphoreSlim.Wait();
                this._fileSystem.File.Copy(licenseCopyFilePath, licenseFilePath, overwrite: true);
            }
            catch (IOException e)
            {
                this._logger.Error("Revert License Error: ", e);
            }
            finally
            {
                this._semaphoreSlim.Release();
            }
        }

        private static string CopyFilePath(string folder)
        {
            return Path.Combine(folder, "copy_license.dat");
        }

        /// <summary>
        /// Applies a fresh DirectorySecurity holding one allow rule; the inherit flags make that
        /// rule cover files and subfolders inside the folder too.
        /// </summary>
        private void CreatePermissionsOnFolder(string licenseFolder)
        {
            //To make sure that the folder will be shared between multiple users (robot under system account + debug under user account)
            //We have to add Everyone (WorldSid) into the ACL
            DirectorySecurity dSecurity = new DirectorySecurity();
            dSecurity.AddAccessRule(
                new FileSystemAccessRule(
                    new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                    FileSystemRights.FullControl,
                    InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit,
                    PropagationFlags.None,
                    AccessControlType.Allow));
            this._fileSystem.Directory.SetAccessControl(licenseFolder, dSecurity);
        }
    }
}
