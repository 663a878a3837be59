/*
 * Wraps an injected IFileSystem to build and test file and directory paths for new-item dialogs,
 * and to propose names that don't collide with existing items. The two internal helpers first
 * strip unwanted characters from the requested name. They then pass GetDefaultName a collision
 * test: directory existence for project folders, or file existence with a given extension for
 * project files. The name search itself is done by DefaultNameHelper, which receives that
 * collision callback and a check that the parent folder exists.
 */
using System;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using UiPath.Studio.Shared;
using UiPath.Studio.Shared.Utilities;

namespace UiPath.Studio.Plugin.Workflow
{
    public class NewItemWizardFileSystemService
    {
        private readonly IFileSystem _fileSystem;

        public NewItemWizardFileSystemService(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        public bool CheckDirectoryExists(string path, string directoryName)
            => _fileSystem.Directory.Exists(_fileSystem.Path.Combine(path, directoryName));

        public bool CheckFileExists(string path, string fileName, string extension)
            => _fileSystem.File.Exists(GetFilePath(path, fileName, extension));

        public string GetDefaultName(string path, string defaultNameBase, Func<string, string, bool> ItemAlreadyExists)
        {
            //  do not trim input, namely the name base, as that might change default name (for example, AppDev vs App)
            //  Given base is already trimmed, so can use default name directly
            return DefaultNameHelper.GetDefaultName(defaultNameBase,
                defaultName => ItemAlreadyExists(path, defaultName),
                () => _fileSystem.Directory.Exists(path));
        }

        /// <summary>
        /// Both parts are trimmed before combining, and the extension is appended to the combined
        /// path.
        /// </summary>
        public string GetFilePath(string location, string fileName, string extension)
            => _fileSystem.Path.Combine(location?.Trim(), fileName?.Trim()).AddExtension(extension);

        /// <summary>
        /// Keeps a character only if it is a period or not punctuation, is not a separator such as
        /// a space, and is not an invalid file-name character. For example, "My App-1.x" becomes
        /// "MyApp1.x", because the space is a separator and the hyphen is punctuation.
        /// </summary>
        public string StripInvalidChars(string s) => new string(s.Where(c => (c == '.' ||
            !char.IsPunctuation(c)) &&
            !char.IsSeparator(c) &&
            !_fileSystem.Path.GetInvalidFileNameChars().Contains(c)
            ).ToArray());

        internal string GetAvailableProjectName(string defaultProjectFolder, string defaultName )
        {
            // The collision test for project names checks for an existing directory named like the
            // candidate inside the project folder.
            return GetDefaultName(defaultProjectFolder, StripInvalidChars(defaultName), CheckDirectoryExists);
        }

        internal string GetAvailableProjectFileName(string projectFolder, string defaultName, string extension)
        {
            // The collision test for files checks workflowPath/name plus the given extension, so
            // names are only compared against files of that extension.
            return GetDefaultName(projectFolder, StripInvalidChars(defaultName),
                (workflowPath, name) => CheckFileExists(workflowPath, name, extension));
        }
    }
}
