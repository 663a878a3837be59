/*
 * Declares static routed commands that designer controls bind to: element indication, setting,
 * removing and showing an informative screenshot, and grabbing, loading, saving or indicating an
 * image scope. Each is a plain RoutedCommand, so its handlers come from the bindings of the
 * element that uses it.
 */
using System.Windows.Input;

namespace UiPath.Core.Activities.Design
{
    public class SelectorCommands
    {
        public static readonly ICommand Indicate = new RoutedCommand();
    }

    public class InformativeScreenshotCommands
    {
        public static readonly ICommand Set = new RoutedCommand();
        public static readonly ICommand Remove = new RoutedCommand();
        public static readonly ICommand Show = new RoutedCommand();
    }

    public class ImageCommands
    {
        public static readonly ICommand Grab = new RoutedCommand();
        public static readonly ICommand Load = new RoutedCommand();
        public static readonly ICommand Save = new RoutedCommand();
        public static readonly ICommand IndicateScope = new RoutedCommand();
    }
}
