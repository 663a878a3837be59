/*
 * Flags choosing which buttons the toolbox main menu shows; every button is on by default except
 * the developer button.
 */
using System;

namespace UiPath.Studio.Plugin.Workflow.Toolbox
{
    /// <summary>
    /// Specific options to create main menu.
    /// </summary>
    internal sealed class ToolBoxMenuOptions
    {
        public Boolean ShowDeveloperButton { get; set; }

        public Boolean ShowBusinessButton { get; set; } = true;

        public Boolean ShowCategoriesButton { get; set; } = true;

        public Boolean ShowGroupByPackageButton { get; set; } = true;

        public Boolean ShowSearchByDescriptionButton { get; set; } = true;
    }
}
