/*
 * Converts Studio projects into ProjectDescription objects and numbers Project Explorer menu
 * descriptions in place.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UiPath.Automation.Plugin.Shell.Satellite.Models;
using UiPath.Studio.Contracts;

namespace UiPath.Automation.Plugin.Shell.Satellite.Utilities
{
    [ExcludeFromCodeCoverage]
    public static class ModelExtensions
    {
        /// <summary>
        /// Copies the display name and file path. The project must not be null, which is why
        /// InspectStudioState calls it with ?.
        /// </summary>
        public static ProjectDescription ToDescription(this IProject project)
        {
            return new ProjectDescription
            {
                Name = project.DisplayName,
                Path = project.FilePath
            };
        }

        /// <summary>
        /// Walks the nodes and their operations with one shared generator, so numbering runs on
        /// depth first across both levels. A null node list leaves everything unnumbered.
        /// </summary>
        internal static void WithIndex(this IEnumerable<ProjectExplorerMenuItemDescription> menuItems, IndexGenerator indexGenerator)
        {
            if (menuItems == null)
                return;
            foreach (var menuItem in menuItems)
            {
                menuItem.Index = indexGenerator.GetIndex();
                menuItem.Children.WithIndex(indexGenerator);
            }
        }
        
        internal static void WithIndex(this IEnumerable<ProjectExplorerMenuItemOperationDescription> projectExplorerMenuItemOperationDescriptions, IndexGenerator indexGenerator)
        {
            foreach (var menuItem in projectExplorerMenuItemOperationDescriptions)
                menuItem.Index = indexGenerator.GetIndex();
        }
    }
}
