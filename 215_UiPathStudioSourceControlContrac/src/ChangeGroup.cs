using System.Collections.Generic;

namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    /// <summary>
    /// Both collections start empty rather than null, so HasContent can read Count without a null
    /// check.
    /// </summary>
    public class ChangeGroup : IChangeGroup
    {
        public string DisplayName { get; set; }

        public string PathDescription { get; set; }

        public IReadOnlyCollection<IChangeGroup> Children { get; set; } = new IChangeGroup[0];

        public IReadOnlyCollection<string> Paths { get; set; } = new string[0];

        public string IconKey { get; set; }

        /// <summary>
        /// Checks whether there is at least one path or one child directly in this group.
        /// </summary>
        public bool HasContent() => Paths.Count > 0 || Children.Count > 0;
    }
}
