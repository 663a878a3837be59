/*
 * Base for migration services that copy files and directories through an injected IFileSystem.
 * Subclasses override Migrate, which does nothing here, and call the two copy helpers. Neither
 * helper overwrites: an existing destination stops the copy, and a missing source is skipped
 * without error.
 */
using System.Diagnostics;
using System.IO.Abstractions;
using UiPath.Studio.Contracts.Migration;
using UiPath.Studio.Shared;

namespace UiPath.Studio.App.Desktop.Migration
{
    public abstract class MigrationService : IMigrationService
    {
        private readonly IFileSystem _fileSystem;

        protected MigrationService(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        public virtual void Migrate()
        {
        }

        /// <summary>
        /// Returns false only when the destination already exists. It returns true even for a
        /// missing source, where nothing is copied.
        /// </summary>
        protected bool MigrateFile(string source, string destination)
        {
            if (_fileSystem.File.Exists(destination))
            {
                return false;
            }

            if (_fileSystem.File.Exists(source))
            {
                Trace.WriteLine("Migrating file from " + source);
                _fileSystem.File.Copy(source, destination);
            }

            return true;
        }

        protected void MigrateDirectory(string source, string destination)
        {
            if (_fileSystem.Directory.Exists(destination))
            {
                return;
            }

            if (_fileSystem.Directory.Exists(source))
            {
                Trace.WriteLine("Migrating directory from " + source);

                _fileSystem.DirectoryCopy(source, destination);
            }
        }
    }
}
