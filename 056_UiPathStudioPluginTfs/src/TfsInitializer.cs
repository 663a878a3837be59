/*
 * Gives the plugin its entry points into the Team Foundation client. It builds collection
 * connections, reads the workspace information cached on this machine, opens a version control
 * service, and lets the user pick a collection or project in the client's picker dialog. Library
 * objects are returned inside wrapper types, so callers work only against the plugin's interfaces.
 * Both pickers are built through CreateTeamProjectPicker, which tries to hide the dialog's help
 * entries before the dialog is shown.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.Server;
using Microsoft.TeamFoundation.VersionControl.Client;
using ReflectionMagic;
using UiPath.Studio.Plugin.Tfs.Interfaces;
using UiPath.Studio.Plugin.Tfs.LocalizationResources;
using UiPath.Studio.Plugin.Tfs.Wrappers;
using Microsoft.VisualStudio.Services.Common;

namespace UiPath.Studio.Plugin.Tfs
{
    public class TfsInitializer : ITfsInitializer
    {
        public ITeamProjectCollection GetCollection(string uri, VssCredentials credentials)
        {
            // The name is first resolved to a fully qualified collection URI; the wrapper then
            // obtains a connection for that URI with the given credentials.
            return new TeamProjectCollectionWrapper(GetFullyQualifiedUriForName(uri), credentials);
        }

        public Uri GetFullyQualifiedUriForName(string name)
        {
            return TfsTeamProjectCollection.GetFullyQualifiedUriForName(name);
        }

        public IWorkspaceInfo[] GetAllLocalWorkspaceInfo()
        {
            // A null result from the workstation cache becomes an empty array, so this method
            // returns an array even when nothing is cached.
            return (Workstation.Current.GetAllLocalWorkspaceInfo() ?? new WorkspaceInfo[0])
                .Select(info => (IWorkspaceInfo)new WorkspaceInfoWrapper(info))
                .ToArray();
        }

        public IWorkspaceInfo GetLocalWorkspaceInfo(string projectPath)
        {
            // Looks up the local workspace whose mappings cover the path; the method returns null
            // when no workspace does.
            var workspaceInfo = Workstation.Current.GetLocalWorkspaceInfo(projectPath);
            if (workspaceInfo != null)
            {
                return new WorkspaceInfoWrapper(workspaceInfo);
            }

            return null;
        }

        public IVersionControlServer GetVersionControlServer(Uri teamProjectUri)
        {
            // A null service is returned as null rather than wrapped.
            var versionControlServer = TfsTeamProjectCollectionFactory.GetTeamProjectCollection(teamProjectUri).GetService<VersionControlServer>();

            if (versionControlServer != null)
            {
                return new VersionControlServerWrapper(versionControlServer);
            }

            return null;
        }

        public void NavigateToCollectionUri(Uri collectionUri)
        {
            using (var browserProcess = new System.Diagnostics.Process())
            {
                // UseShellExecute lets the shell open the URI with its default handler. Disposing
                // the Process object afterwards releases only the handle, not the started program.
                browserProcess.StartInfo = new ProcessStartInfo { UseShellExecute = true, FileName = collectionUri.ToString() };
                browserProcess.Start();
            }
        }

        public Uri SelectCollection()
        {
            using (var dialog = CreateTeamProjectPicker(TeamProjectPickerMode.NoProject))
            {
                dialog.Text = Resources.TFS_SelectCollection;
                // Any result other than OK, or an OK with no selected collection, yields null.
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    return dialog.SelectedTeamProjectCollection?.Uri;
                }
            }
            return null;
        }

        public (IVersionControlServer versionControl, ProjectInfo project) SelectProject()
        {
            using (var dialog = CreateTeamProjectPicker(TeamProjectPickerMode.SingleProject))
            {
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    var versionControlServer = dialog.SelectedTeamProjectCollection?
                        .GetService<VersionControlServer>();

                    var selectedProject = dialog.SelectedProjects?.FirstOrDefault();
                    // Both a version control service and a project are required; if either is
                    // missing, the tuple (null, null) is returned.
                    if (versionControlServer != null && selectedProject != null)
                    {
                        return (new VersionControlServerWrapper(versionControlServer), selectedProject);
                    }
                }
            }

            return (null, null);
        }

        private TeamProjectPicker CreateTeamProjectPicker(TeamProjectPickerMode mode)
        {
            // Multi-select is off, so the user can choose at most one project.
            var dialog = new TeamProjectPicker(mode, showMultiSelect: false);
            TryDisableHelp(dialog);

            return dialog;
        }

        /// <summary>
        /// Clears the help topic, then uses ReflectionMagic's dynamic access to reach the
        /// non-public m_internalDialog field and turn off its help buttons. Any failure, for
        /// example when that field cannot be found, is swallowed, so the picker still opens with
        /// help left on.
        /// </summary>
        private void TryDisableHelp(TeamProjectPicker dialog)
        {
            try
            {
                // Remove "Get help with this control" (question mark)
                dialog.HelpTopic = null;

                // Disable right-click help
                BaseDialog internalDialog = dialog.AsDynamic().m_internalDialog;
                internalDialog.AlwaysShowHelpButton = false;
                internalDialog.HelpButton = false;
            }
            catch
            {
                // Avoid gui crash
            }
        }
    }
}
