/*
 * Loads the XAML content and, once loaded, gives keyboard focus to RefBlurTarget.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace UiPath.ClipboardAI.Controls.Ribbon;

public partial class RangeRibbonToolbarStepView : UserControl
{
    public RangeRibbonToolbarStepView()
    {
        InitializeComponent();
        Loaded += OnLoadedRangeRibbonToolbarStepView;
    }

    private void OnLoadedRangeRibbonToolbarStepView(object sender, RoutedEventArgs e)
    {
        // Queued at ApplicationIdle so it runs after pending layout, render and input work, and
        // overrides focus set earlier during load.
        Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Func<IInputElement>(() => Keyboard.Focus(RefBlurTarget)));
    }
}
