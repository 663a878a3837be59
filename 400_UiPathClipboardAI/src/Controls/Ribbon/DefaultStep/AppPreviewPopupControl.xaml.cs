/*
 * Code-behind for a user control that loads its markup and exposes two dependency properties,
 * Placement and IsAppNameVisible, so a parent's markup can bind or style them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace UiPath.ClipboardAI.Controls.Ribbon.DefaultStep;

internal partial class AppPreviewPopupControl
{
    /// <summary>
    /// Both properties are registered without metadata, so Placement starts at the enum's default
    /// value and IsAppNameVisible starts as false.
    /// </summary>
    public static readonly DependencyProperty PlacementProperty = DependencyProperty.Register(nameof(Placement), typeof(PlacementMode), typeof(AppPreviewPopupControl));
    public static readonly DependencyProperty IsAppNameVisibleProperty = DependencyProperty.Register(nameof(IsAppNameVisible), typeof(bool), typeof(AppPreviewPopupControl));
    
    public AppPreviewPopupControl()
        => InitializeComponent();

    public PlacementMode Placement
    {
        get => (PlacementMode)GetValue(PlacementProperty);
        set => SetValue(PlacementProperty, value);
    }

    public bool IsAppNameVisible
    {
        get => (bool)GetValue(IsAppNameVisibleProperty);
        set => SetValue(IsAppNameVisibleProperty, value);
    }
}
