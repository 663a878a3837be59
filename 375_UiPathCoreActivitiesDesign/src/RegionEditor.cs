/*
 * Property editor with two templates from the shared resources: RegionEditor inline and
 * RegionExtendedEditorTemplate for the extended view. Each cast throws if its entry exists but is
 * not a DataTemplate.
 */
using System.Activities.Presentation.PropertyEditing;
using System.Windows;
using System.Activities;
using System.Activities.Presentation.Services;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.Converters;
using Microsoft.Win32;

namespace UiPath.Core.Activities.Design
{
    internal class RegionEditor : ExtendedPropertyValueEditor
    {
        public RegionEditor()
        {
            this.InlineEditorTemplate = (DataTemplate)EditorResources.GetResources()["RegionEditor"];
            ExtendedEditorTemplate = (DataTemplate)EditorResources.GetResources()["RegionExtendedEditorTemplate"];
        }
    }
}
