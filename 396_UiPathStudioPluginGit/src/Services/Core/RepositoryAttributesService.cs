/*
 * Ensures that the repository's .git info attributes file marks JSON and XAML files as binary, so
 * Git treats them as binary for diffs and merges. Nothing happens when the info folder is missing.
 * The file is rewritten only when it is absent or lacks one of the two lines, and any exception is
 * traced and swallowed.
 */
namespace UiPath.Studio.Plugin.Git.Services.Core
{
    using System;
    using System.IO.Abstractions;
    using System.Linq;

    using Interfaces.Core;
    using UiPath.Shared;

    public class RepositoryAttributesService : IRepositoryAttributesService
    {
        private readonly IFileSystem _fileSystem;
        /// <summary>
        /// The required lines; regeneration writes exactly these and nothing else.
        /// </summary>
        private readonly string[] _contentLines = { "*.json binary", "*.xaml binary" };

        public RepositoryAttributesService(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        public void EnsureBinaryDiff(string workingDirectory)
        {
            try
            {
                var infoFolder = _fileSystem.Path.Combine(workingDirectory, ".git\\info");
                if (!_fileSystem.Directory.Exists(infoFolder))
                {
                    return;
                }

                var attributesFilePath = _fileSystem.Path.Combine(infoFolder, "attributes");
                // An existing file that holds both lines is left untouched, whatever their order
                // and whatever other lines it contains.
                if (_fileSystem.File.Exists(attributesFilePath) && HasExpectedContent(attributesFilePath))
                {
                    return;
                }

                Generate(attributesFilePath);
            }
            catch (Exception ex)
            {
                ExceptionMethods.Trace(ex, "EnsureBinaryDiff");
            }
        }

        private void Generate(string attributesFilePath)
        {
            // WriteAllLines creates the file or replaces all of its existing content.
            _fileSystem.File.WriteAllLines(attributesFilePath, _contentLines);
        }

        private bool HasExpectedContent(string attributesFilePath)
        {
            var actual = _fileSystem.File.ReadLines(attributesFilePath).OrderBy(l => l).ToList();
            // Example: a file holding only "*.json binary" and "*.text eol" gives an intersection
            // of 1, not 2, so the file is regenerated; Intersect is set-based, so a duplicated
            // line counts once.
            var intersection = _contentLines.Intersect(actual).Count();
            return intersection == _contentLines.Length;
        }
    }
}
