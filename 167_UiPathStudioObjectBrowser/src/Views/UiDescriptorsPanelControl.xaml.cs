/*
 * Panel control that exposes four bindable dependency properties: descriptor type information
 * (empty by default), a message for when there are no descriptors, the caption of an indicate
 * action, and that action's command (null by default). The message and caption default to
 * localized resource strings. These are read once, when the static fields register the properties,
 * so their default values do not follow a later change of culture. The class has no change
 * callbacks and no logic of its own, so everything it shows comes from bindings to these four
 * values.
 */
using System.Windows;
using System.Windows.Controls;
using UiPath.Studio.Contracts;
using UiPath.Studio.ObjectBrowser.LocalizationResources;

namespace UiPath.Studio.ObjectBrowser.Views
{
    public partial class UiDescriptorsPanelControl : UserControl
    {
        /// <summary>
        /// Empty by default, so no type information is shown until a host sets it.
        /// </summary>
        public static readonly DependencyProperty DescriptorTypeInfoProperty = DependencyProperty.Register(
            "DescriptorTypeInfo",
            typeof(string),
            typeof(UiDescriptorsPanelControl),
            new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty NoDescriptorsMessageProperty = DependencyProperty.Register(
            "NoDescriptorsMessage",
            typeof(string),
            typeof(UiDescriptorsPanelControl),
            new PropertyMetadata(LocalizationResources.Resources.NoScreenshotMessage));

        public static readonly DependencyProperty IndicateTextProperty = DependencyProperty.Register(
            "IndicateText",
            typeof(string),
            typeof(UiDescriptorsPanelControl),
            new PropertyMetadata(LocalizationResources.Resources.Indicate));

        /// <summary>
        /// With the default null, no indicate command exists until a host binds one.
        /// </summary>
        public static readonly DependencyProperty IndicateCommandProperty = DependencyProperty.Register(
            "IndicateCommand",
            typeof(ICommandBase),
            typeof(UiDescriptorsPanelControl),
            new PropertyMetadata(null));

        public UiDescriptorsPanelControl()
        {
            InitializeComponent();
        }

        public string DescriptorTypeInfo
        {
            get { return (string)GetValue(DescriptorTypeInfoProperty); }
            set { SetValue(DescriptorTypeInfoProperty, value); }
        }

        public string NoDescriptorsMessage
        {
            get { return (string)GetValue(NoDescriptorsMessageProperty); }
            set { SetValue(NoDescriptorsMessageProperty, value); }
        }

        public string IndicateText
        {
            get { return (string)GetValue(IndicateTextProperty); }
            set { SetValue(IndicateTextProperty, value); }
        }

        public ICommandBase IndicateCommand
        {
            get { return (ICommandBase)GetValue(IndicateCommandProperty); }
            set { SetValue(IndicateCommandProperty, value); }
        }
    }
}
