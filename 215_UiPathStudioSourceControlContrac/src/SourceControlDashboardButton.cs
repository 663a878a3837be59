using System;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    /// <summary>
    /// Represents a dashboard button that provide actions specific to source code providers
    /// </summary>
    public class SourceControlDashboardButton
    {
        /// <summary>
        /// Gets or sets the desription of the button
        /// </summary>
        public DashboardButtonDescription ControlDescription { get; set; }

        /// <summary>
        /// Gets or set the tooltip of the button, which is translated at runtime
        /// </summary>
        public Func<string> GetTooltip { get; set; }

        /// <summary>
        /// Gets or set the behavior of the button
        /// </summary>
        public ISourceControlProvider Provider { get; set; }

        /// <summary>
        /// Gets or sets the kind of action's scope
        /// </summary>
        public DashboardActionScope Scope { get; set; }
    }
}
