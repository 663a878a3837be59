/*
 * Separates a single left click from a double click on a control by timing presses with a 300 ms
 * dispatcher timer. The first press starts the timer. A second press while the timer runs stops it
 * and runs DoubleClickCommand. If no second press comes, the tick stops the timer and runs
 * ClickCommand. The press handler is hooked only while the control is loaded, and both commands
 * are run with a null parameter.
 */
using Microsoft.Xaml.Behaviors;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace UiPath.Studio.Plugin.Workflow.Behaviors.Business;

public class ClickAndDoubleClickBehavior : Behavior<Control>
{
    public static readonly DependencyProperty ClickCommandPropery = DependencyProperty.Register(nameof(ClickCommand), typeof(ICommand), typeof(ClickAndDoubleClickBehavior));
    public static readonly DependencyProperty DoubleClickCommandPropery = DependencyProperty.Register(nameof(DoubleClickCommand), typeof(ICommand), typeof(ClickAndDoubleClickBehavior));

    private readonly DispatcherTimer _timer = new();

    public ClickAndDoubleClickBehavior()
    {
        // A single click is reported 300 ms after the press, because until then a second press can
        // still turn it into a double click.
        _timer.Interval = TimeSpan.FromMilliseconds(300);
        _timer.Tick += Timer_Tick;
    }
    public ICommand ClickCommand
    {
        get => (ICommand)GetValue(ClickCommandPropery);
        set => SetValue(ClickCommandPropery, value);
    }

    public ICommand DoubleClickCommand
    {
        get => (ICommand)GetValue(DoubleClickCommandPropery);
        set => SetValue(DoubleClickCommandPropery, value);
    }

    protected override void OnAttached()
    {
        base.OnAttached();
        AssociatedObject.Loaded += AssociatedObject_Loaded;
        AssociatedObject.Unloaded += AssociatedObject_Unloaded;
    }

    private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
    {
        // The mouse handler is attached on every Loaded and removed on every Unloaded, so a
        // reloaded control keeps handling clicks.
        AssociatedObject.PreviewMouseLeftButtonDown -= AssociatedObject_PreviewMouseLeftButtonDown;
        AssociatedObject.PreviewMouseLeftButtonDown += AssociatedObject_PreviewMouseLeftButtonDown;
    }

    private void AssociatedObject_Unloaded(object sender, RoutedEventArgs e)
    {
        AssociatedObject.PreviewMouseLeftButtonDown -= AssociatedObject_PreviewMouseLeftButtonDown;
    }

    private void Timer_Tick(object sender, EventArgs e)
    {
        // Stopping first makes the tick one-shot, so each lone press raises ClickCommand at most
        // once.
        _timer.Stop();
        ClickCommand?.Execute(null);
    }

    private void AssociatedObject_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // A running timer means a press came within the last 300 ms. Presses at 0 and 200 ms run
        // only DoubleClickCommand. Presses at 0 and 400 ms run ClickCommand on the 300 ms tick,
        // and the second press then starts a new wait.
        if (_timer.IsEnabled)
        {
            // double click
            _timer.Stop();
            DoubleClickCommand?.Execute(null);
            return;
        }

        _timer.Start();
    }
}
