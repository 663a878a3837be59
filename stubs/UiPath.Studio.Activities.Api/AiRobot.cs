// Stand-in for the activities API package's autopilot panel members (see Api.cs): the panel that a package
// adds cards to, a card, and where a web view panel's content comes from; only what the parts call.
using System;
using System.Threading.Tasks;

namespace UiPath.Studio.Activities.Api.AiRobot
{
    /// <summary>The autopilot panel of the studio, as a package sees it: the cards it adds and removes.</summary>
    public interface IAutopilotPanel
    {
        /// <summary>Adds the card; gives the id the studio gave it.</summary>
        Task<string> AddCard(AutopilotPanelCard card);

        /// <summary>The same; a card linked to the current workflow shows only while that workflow is active.</summary>
        Task<string> AddCard(AutopilotPanelCard card, bool linkedToCurrentWorkflow);

        /// <summary>False when no card has the id.</summary>
        Task<bool> RemoveCard(string cardId);
    }

    /// <summary>A card of the autopilot panel: its texts and the action its button runs.</summary>
    public class AutopilotPanelCard
    {
        public string Title { get; set; }

        public string Description { get; set; }

        /// <summary>The text of the action's button; set together with <see cref="Action"/>.</summary>
        public string ActionDisplayName { get; set; }

        public Func<Task> Action { get; set; }
    }

    /// <summary>Where a web view panel's content is read from.</summary>
    public enum SourceType
    {
        /// <summary>The content folder of one of the project's packages, named by its id.</summary>
        ResolvedPackage,
        /// <summary>A folder on the disk.</summary>
        FilePath,
        /// <summary>An address the web view navigates to.</summary>
        Uri
    }

    /// <summary>The content of a web view panel: a package id, folder or address, by <see cref="SourceType"/>.</summary>
    public class WebViewSource
    {
        public string Source { get; set; }

        public SourceType SourceType { get; set; }
    }
}
