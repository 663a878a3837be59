using System;
using System.Collections.Generic;

namespace UiPath.Studio.Contracts.Desktop
{
    /// <summary>What of the project an edit touches: its project file, its design data, or both.</summary>
    [Flags]
    public enum EditProjectScopes
    {
        None = 0,
        ProjectFile = 1,
        DesignData = 2,
        All = ProjectFile | DesignData
    }

    /// <summary>An edit of the project was refused: the scope it touched and each refusal with its reason.</summary>
    public class ProjectEditDeniedEventArgs : EventArgs
    {
        public ProjectEditDeniedEventArgs(EditProjectScopes editProjectScope, IReadOnlyCollection<IIsEditingAllowedResult> denies)
        {
            EditProjectScope = editProjectScope;
            Denies = denies;
        }

        public EditProjectScopes EditProjectScope { get; }

        public IReadOnlyCollection<IIsEditingAllowedResult> Denies { get; }
    }
}
