/*
 * Saves one file, at a given revision, from TFS to a local path. The public Export checks its
 * arguments and the main session. It then runs the private Export inside the session. That
 * overload maps a local path to its server item, turns the revision into a VersionSpec and
 * downloads the file. Failures in the session pass through the exception factory.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.TeamFoundation.VersionControl.Client;
using Microsoft.TeamFoundation.VersionControl.Common;
using UiPath.Studio.Plugin.Tfs.Interfaces;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Contracts.Models;

namespace UiPath.Studio.Plugin.Tfs.Services
{
    public class ExportItemService : IExportItemService
    {
        private readonly ITfsSourceControl _sourceControl;

        public ExportItemService(ITfsSourceControl sourceControl)
        {
            _sourceControl = sourceControl;
        }

        public async Task<bool> Export(string filePath, string exportPath, Revision revision)
        {
            if (string.IsNullOrWhiteSpace(filePath))
            {
                throw new ArgumentNullException(nameof(filePath));
            }

            if (string.IsNullOrWhiteSpace(exportPath))
            {
                throw new ArgumentNullException(nameof(exportPath));
            }

            if (revision == null)
            {
                throw new ArgumentNullException(nameof(revision));
            }

            var session = _sourceControl.GetMainSession();
            if (session == null)
            {
                // Without a main session there is no workspace to run against, so export cannot
                // proceed.
                throw new InvalidOperationException(nameof(session));
            }

            try
            {
                return await session.ExecuteAsync(workspace => Export(workspace, filePath, exportPath, revision), false);
            }
            catch (Exception ex)
            {
                // Recognized exceptions are wrapped and thrown by the factory; if it returns, the
                // original exception is rethrown with its stack trace intact.
                ExceptionFactory.WrapAndThrowRecognizedException(ex);
                throw;
            }
        }

        private bool Export(IWorkspace workspace, string itemPath, string exportPath, Revision revision)
        {
            string serverPath = GetServerItem(workspace, itemPath);

            VersionSpec version = null;
            // A revision that carries a value is parsed as a version spec. Head without a value
            // resolves to the workspace's own version of the item. Any other revision exports
            // nothing and returns false.
            if (revision?.Value != null)
            {
                version = ParseVersion(workspace, revision.Value);
            }
            else if (revision == Revision.Head)
            {
                version = ResolveHeadVersion(workspace, itemPath);
            }
            else
            {
                return false;
            }

            try
            {
                workspace.DownloadFile(serverPath, version, exportPath);
            }
            catch (VersionControlException ex) when (ex.Message.Contains(version.DisplayString))
            {
                return false;
            }

            return true;
        }

        private static string GetServerItem(IWorkspace workspace, string itemPath)
        {
            // Falls back to the path as given when it is already a server path, is not mapped, or
            // when mapping throws.
            var result = itemPath;
            try
            {
                if (!VersionControlPath.IsServerItem(itemPath))
                {
                    var serverPath = workspace.TryGetServerItemForLocalItem(itemPath);
                    if (!string.IsNullOrEmpty(serverPath))
                    {
                        result = serverPath;
                    }
                }
            }
            catch
            {
                // Ignore exceptions.
            }

            return result;
        }

        private static VersionSpec ParseVersion(IWorkspace workspace, string versionString)
        {
            // Version strings are parsed against the authorized user, which user-relative specs
            // need.
            return VersionSpec.ParseSingleSpec(versionString, workspace.VersionControlServer.AuthorizedUser);
        }

        private static VersionSpec ResolveHeadVersion(IWorkspace workspace, string itemPath)
        {
            var currentVersion = VersionSpec.Latest;
            // Head means the version that the workspace holds locally, e.g. local version 57
            // downloads version 57. It falls back to Latest when there is no local entry or its
            // version is negative.
            var localVersion = workspace.GetLocalVersions(new[] { new ItemSpec(itemPath, RecursionType.None) }, false)?.FirstOrDefault()?.FirstOrDefault();
            if (localVersion?.Version >= 0)
            {
                currentVersion = ParseVersion(workspace, localVersion.Version.ToString());
            }

            return currentVersion;
        }
    }
}
