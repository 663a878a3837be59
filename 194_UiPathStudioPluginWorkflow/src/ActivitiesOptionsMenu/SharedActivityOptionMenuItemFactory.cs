/*
 * Builds the options-menu entries that are shared by activities with an inner sequence. For such
 * an activity it yields one entry that opens the variables dialog for that sequence. Activities
 * without an inner sequence get no entries.
 */
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Windows.Controls;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.Utilities.Drawing;
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;

namespace UiPath.Studio.Plugin.Workflow.ActivitiesOptionsMenu
{
    internal static class SharedActivityOptionMenuItemFactory
    {
        public static IEnumerable<MenuItem> GetSequenceSharedMenuItems(ICommandFactory commandFactory, IWindowFactory windowFactory, IResourceIconsService resourceIconsService, ModelItem underlyingActivity)
        {
            // Because the method is an iterator, this lookup runs only when the caller enumerates
            // the result.
            var sequence = underlyingActivity.GetInnerSequence();
            if (sequence == null)
            {
                yield break;
            }

            // The command can always execute, and the icon is left null when the resource key
            // yields no drawing.
            var valueMappings = new MenuItem
            {
                Header = strings.OptionsMenu_ValueMappings,
                Command = commandFactory.CreateCommand(() => LaunchValueMappingsDialog(windowFactory, sequence), () => true),
                Icon = resourceIconsService.GetDrawingImageFromKey("AssignIcon")?.ToImage(),
            };
            yield return valueMappings;
        }

        private static void LaunchValueMappingsDialog(IWindowFactory windowFactory, ModelItem sequence)
        {
            // The view model's constructor throws ArgumentException when the sequence has no
            // variable collection. In that case no dialog is shown.
            var businessVariablesViewModel = new BusinessVariablesViewModel(sequence);
            windowFactory.ShowDialog<BusinessVariablesView>(businessVariablesViewModel);
        }
    }
}
