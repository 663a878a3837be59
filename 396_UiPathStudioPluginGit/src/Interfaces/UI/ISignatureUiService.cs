/*
 * Declares how the plugin obtains a LibGit2Sharp Signature for a session at a given date, offers a
 * dashboard button to change it, and shows an edit prompt.
 */
namespace UiPath.Studio.Plugin.Git.Interfaces.UI
{
    using System;
    using System.Threading.Tasks;

    using Core;

    using LibGit2Sharp;

    using SourceControl.Contracts.Interfaces;

    public interface ISignatureUiService
    {
        SourceControlDashboardButton GetChangeSignatureButtonDescription();

        Task<Signature> GetSignatureAsync(IGitSession session, DateTimeOffset date);

        Task<bool> ShowEditSignaturePrompt();
    }
}
