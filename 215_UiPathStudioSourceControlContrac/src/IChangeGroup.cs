using System.Collections.Generic;

namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    /// <summary>
    /// Contains information about a change group, as displayed in the dialog for checking in or undoing
    /// With a name to be shown and an optional list of child groups
    /// </summary>
    public interface IChangeGroup
    {
        /// <summary>
        /// A title for display to the end user for a group of changes
        /// </summary>
        string DisplayName { get; }

        /// <summary>
        /// A complementary description added to give additional context about this group of changes.
        /// </summary>
        string PathDescription { get; }

        /// <summary>
        /// Gets a list of child patch groups
        /// </summary>
        IReadOnlyCollection<IChangeGroup> Children { get; }

        /// <summary>
        /// Gets the list of paths to be displayed directly beneath the <see cref="DisplayName"/>
        /// </summary>
        IReadOnlyCollection<string> Paths { get; }

        /// <summary>
        /// Gets or sets the key of the icon for this specific change group.
        /// </summary>
        string IconKey { get; set; }
    }
}
