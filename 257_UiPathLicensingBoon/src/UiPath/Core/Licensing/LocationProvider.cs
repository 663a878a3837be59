using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using UiPath.Licensing.Library.Core;

namespace UiPath.Core.Licensing
{
    /// <summary>
    /// Searches the machine-wide folder, shared by every account on the machine, first, then the
    /// user's own folder.
    /// </summary>
    public class LocationProvider : ILocationProvider
    {
        private const string FolderName = "Licensing";

        private readonly IFileSystem _fileSystem;

        private readonly ILicenseLibraryLogger _logger;

        private readonly IReadOnlyList<string> _folders;

        private int _current;

        public LocationProvider(IFileSystem fileSystem, ILicenseLibraryLogger logger)
            : this(fileSystem, logger, new[]
            {
                fileSystem.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), FolderName),
                fileSystem.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), FolderName)
            })
        {
        }

        internal LocationProvider(IFileSystem fileSystem, ILicenseLibraryLogger logger, IReadOnlyList<string> folders)
        {
            _fileSystem = fileSystem;
            _logger = logger;
            _folders = folders;
        }

        public string LicenseFileName => "license.dat";

        public string FolderPathByPolicy => _folders[_current];

        public string FilePathByPolicy => _fileSystem.Path.Combine(FolderPathByPolicy, LicenseFileName);

        public bool CanMoveToNext()
        {
            if (_current + 1 >= _folders.Count)
            {
                return false;
            }

            _current++;
            _logger.Debug("Licence location moved to " + FolderPathByPolicy);
            return true;
        }
    }
}
