/*
 * Holds the settings for turning a WPF element into an add-in marshal token, and declares the
 * service that makes such tokens and closes add-ins by handle. WithAddInSettings changes the held
 * AddInSettings in place and returns the same object, so calls can be chained.
 */
using System;
using System.Windows;
using UiPath.AddIn.Wpf;

namespace UiPath.Studio.Plugin.Workflow.AddInFramework
{
    public sealed class AddInMarshalSettings
    {
        public AddInSettings AddInSettings { get; set; } = new();

        public bool WithoutKeyboardFocusOnMouseDown { get; set; }

        public bool? Focusable { get; set; }

        public AddInMarshalSettings WithAddInSettings(
            Action<AddInSettings> action)
        {
            action(AddInSettings);
            return this;
        }
    }

    public interface IAddInProjectService
    {
        UiElementMarshalToken Marshal(
            UIElement element,
            AddInMarshalSettings settings = null);

        bool CloseAddIn(IntPtr hwnd);
    }
}
