/*
 * Describes a branch-management service that builds a Studio action control, checks out a named
 * branch in a Git session and raises BranchesUpdated.
 */
namespace UiPath.Studio.Plugin.Git.Interfaces.UI
{
    using System;
    using System.Threading.Tasks;

    using Core;

    using SourceControl.Contracts.Interfaces;

    using Studio.Contracts.Desktop;

    public interface IManageBranchesService
    {
        ActionControlDescription CreateManageBranchesControl();

        Task CheckoutSelectedBranch(IGitSession session, string branchName);

        event EventHandler BranchesUpdated;
    }
}
