/*
 * Writes a file's content as stored in Git to a path on disk, found either by blob id or by file
 * path at a revision. The revision form resolves a commit, turns an absolute file path into one
 * relative to the working directory, and looks up the blob in that commit's tree. Missing blobs,
 * and in the revision forms a missing commit or session, give false; a successful write gives
 * true.
 */
using UiPath.Project;
using System;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using LibGit2Sharp;
using UiPath.Studio.Plugin.Git.Extensions;
using UiPath.Studio.Plugin.Git.Interfaces.Core;
using UiPath.Studio.Shared;
using UiPath.Studio.SourceControl.Contracts;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Contracts.Models;

namespace UiPath.Studio.Plugin.Git.Services.Core
{
    public class ExportItemService : IGitExportItemService, IExportItemService
    {
        private readonly IFileSystem _fileSystem;
        private readonly IGitSourceControl _sourceControl;

        public ExportItemService(IGitSourceControl sourceControl, IFileSystem fileSystem)
        {
            _sourceControl = sourceControl;
            _fileSystem = fileSystem;
        }

        /// <summary>
        /// Without a current session nothing is exported and false comes back.
        /// </summary>
        public async Task<bool> Export(string filePath, string exportPath, Revision revision)
        {
            var session = _sourceControl.GetCurrentSession();
            if (session == null)
            {
                return false;
            }

            return await session.ExecuteAsync(repository => Export(repository, filePath, exportPath, revision));
        }

        public bool Export(IRepository repository, string exportPath, ObjectId objectId)
        {
            if (exportPath == null)
            {
                throw new ArgumentNullException(nameof(exportPath));
            }

            if (objectId == null)
            {
                throw new ArgumentNullException(nameof(objectId));
            }

            var blob = repository.Lookup<Blob>(objectId);
            return ExportBlob(exportPath, blob);
        }

        public bool Export(IRepository repository, string filePath, string exportPath, Revision revision)
        {
            if (filePath == null)
            {
                throw new ArgumentNullException(nameof(filePath));
            }

            if (exportPath == null)
            {
                throw new ArgumentNullException(nameof(exportPath));
            }

            if (revision is null)
            {
                throw new ArgumentNullException(nameof(revision));
            }

            Commit commit = null;
            // A non-empty revision value is looked up as a commit. An empty value resolves only
            // for the Revision.Head instance itself, giving the head tip; any other empty revision
            // returns false.
            if (!string.IsNullOrEmpty(revision.Value))
            {
                commit = repository.Lookup<Commit>(revision.Value);
            }
            else if (ReferenceEquals(revision, Revision.Head))
            {
                commit = repository.Head?.Tip;
            }

            if (commit == null)
            {
                return false;
            }

            var relativePath = filePath;
            // The slash is trimmed only for this test, so "/Main.xaml" is not treated as rooted
            // and is used as given, while a full path such as C:\repo\Main.xaml is made relative
            // to the working directory.
            if (_fileSystem.Path.IsPathRooted(filePath.TrimStart('/')))
            {
                relativePath = filePath.MakeRelative(repository.GetWorkingDirectory());
            }

            // A missing entry, or one that is a folder rather than a file, gives null here and so
            // false from ExportBlob.
            var blob = commit[relativePath]?.Target as Blob;
            return ExportBlob(exportPath, blob);
        }

        private void EnsureExportDirectory(string exportPath)
        {
            // Creates the parent folder so File.Create can write; an existing folder is left as
            // is.
            var exportParentPath = _fileSystem.Path.GetDirectoryName(exportPath);
            _fileSystem.Directory.CreateDirectory(exportParentPath);
        }

        private bool ExportBlob(string exportPath, Blob blob)
        {
            if (blob == null)
            {
                return false;
            }

            EnsureExportDirectory(exportPath);
            using (var stream = blob.GetContentStream())
            {
                // Content is copied byte for byte, so binary files export unchanged.
                using (var file = _fileSystem.File.Create(exportPath))
                {
                    stream.CopyTo(file);
                }
            }

            return true;
        }
    }
}
