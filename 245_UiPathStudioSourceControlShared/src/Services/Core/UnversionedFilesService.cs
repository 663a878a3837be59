/*
 * Collects the files under a folder for which the source-control provider reports no status.
 * GetUnversionedFiles chooses the root, defaulting to the provider's working folder, then a local
 * recursive function walks files and subdirectories depth first, querying one file at a time and
 * appending to a list owned by the enclosing call.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;

using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Shared.Interfaces;

namespace UiPath.Studio.SourceControl.Shared.Services.Core
{
    public class UnversionedFilesService<TSourceControlCore> : IUnversionedFilesService
        where TSourceControlCore : ISourceControlProvider
    {
        protected readonly IFileSystem _fileSystem;
        protected readonly TSourceControlCore _sourceControl;

        public UnversionedFilesService(TSourceControlCore sourceControl, IFileSystem fileSystem)
        {
            _sourceControl = sourceControl;
            _fileSystem = fileSystem;
        }

        public async Task<IEnumerable<FileInfoBase>?> GetUnversionedFiles(DirectoryInfoBase? rootDir = null)
        {
            // Before the provider is initialized, an empty sequence is returned rather than
            // scanning anything.
            if (!_sourceControl.IsInitialized())
            {
                return Enumerable.Empty<FileInfoBase>();
            }

            rootDir ??= _fileSystem.DirectoryInfo.FromDirectoryName(_sourceControl.WorkingFolder);

            var unversionedFiles = new List<FileInfoBase>();
            await ReadUnversionedFiles(rootDir);
            return unversionedFiles;

            async Task ReadUnversionedFiles(DirectoryInfoBase dirInfo)
            {
                // Hidden files are skipped, but directories are not filtered, so hidden folders
                // are still descended into.
                foreach(var f in dirInfo.EnumerateFiles().Cast<FileInfoBase>().Where(f => !UnversionFilesCommon.ShouldIgnore(f)))
                {
                    // A null status is the only test for unversioned; the awaits run one after
                    // another, giving one provider query per file.
                    if (await _sourceControl.GetItemStatusAsync(f.FullName) == null)
                        unversionedFiles.Add(f);
                }
                foreach(var dir in dirInfo.EnumerateDirectories().Cast<DirectoryInfoBase>())
                {
                    await ReadUnversionedFiles(dir);
                }
            }
        }
    }
}
