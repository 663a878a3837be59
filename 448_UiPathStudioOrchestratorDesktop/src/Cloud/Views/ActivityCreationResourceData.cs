/*
 * Carries a resource's name and folder path as two settable strings, with no logic of its own.
 */
using UiPath.Studio.Orchestrator.Common.Models;

namespace UiPath.Studio.Orchestrator.Desktop.Cloud.Views
{
    public sealed class ActivityCreationResourceData
    {
        public string Name { get; set; }

        public string FolderPath { get; set; }
    }
}
