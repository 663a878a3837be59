using System;
using System.Collections.Generic;
using UiPath.Studio.Contracts.Logs;

namespace UiPath.Studio.Contracts.Toggle
{
    /// <summary>
    /// A toggle of the output window: shows or hides the entries it matches, and counts them.
    /// </summary>
    public interface IToggleViewModel
    {
        string Tag { get; }

        string ToolTip { get; }

        string GeometryKey { get; }

        string BrushKey { get; }

        /// <summary>Where the toggle stands among the others (lower first).</summary>
        int VisualOrderIndex { get; }

        event EventHandler ShowChanged;

        bool Show { get; set; }

        int Count { get; }

        void UpdateCount(IEnumerable<ILogEntryViewModel> logEntryModels);

        /// <summary>Whether the entry is one of this toggle's.</summary>
        bool IsValid(ILogEntryViewModel logEntryViewModel);
    }

    /// <summary>
    /// A plug-in's toggles of the output window.
    /// </summary>
    public interface IToggleService
    {
        event EventHandler ShowChanged;

        IEnumerable<IToggleViewModel> Get();
    }
}
