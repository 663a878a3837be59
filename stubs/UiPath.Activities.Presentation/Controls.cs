// Stand-in for the maker's shared designer controls: a file activity's designer base (its FilePath argument), the
// file path picker and the routed event it raises with the chosen path. No file dialog is shown here.
using System.Activities.Presentation;
using System.Windows;
using System.Windows.Controls;

namespace UiPath.Activities.Presentation
{
    /// <summary>Designer of an activity that works on a file named by its FilePath argument.</summary>
    public class GenericBaseDesigner : ActivityDesigner
    {
        /// <summary>The path shown by the designer.</summary>
        public string FilePath { get; set; }
    }

    /// <summary>Raised by the file path picker when the user has chosen a file.</summary>
    public class FileSelectedRoutedEventArgs : RoutedEventArgs
    {
        public FileSelectedRoutedEventArgs(RoutedEvent routedEvent, string path) : base(routedEvent) => Path = path;

        /// <summary>The chosen file's path.</summary>
        public string Path { get; }
    }

    /// <summary>The box with a browse button in which a designer's file path is picked.</summary>
    public class FilePathControl : Control
    {
        public static readonly RoutedEvent FileSelectedEvent = EventManager.RegisterRoutedEvent(
            "FileSelected", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(FilePathControl));

        public event RoutedEventHandler FileSelected
        {
            add => AddHandler(FileSelectedEvent, value);
            remove => RemoveHandler(FileSelectedEvent, value);
        }

        /// <summary>Whether the dialog accepts only names of files that exist (false: a new file's name too).</summary>
        public bool ValidateNames { get; set; } = true;

        /// <summary>
        /// Opens the picker; true when a file was chosen (and FileSelected raised). No dialog is shown here, so
        /// no file is chosen.
        /// </summary>
        public bool SelectFile() => false;

        /// <summary>The path relative to the base folder; the path unchanged when it is on another drive or root.</summary>
        public static string GetRelativePath(string basePath, string path)
        {
            if (string.IsNullOrEmpty(basePath) || string.IsNullOrEmpty(path) || !System.IO.Path.IsPathRooted(path))
            {
                return path;
            }

            var baseUri = new System.Uri(System.IO.Path.GetFullPath(basePath).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar);
            var pathUri = new System.Uri(System.IO.Path.GetFullPath(path));
            if (baseUri.Scheme != pathUri.Scheme || !string.Equals(System.IO.Path.GetPathRoot(basePath), System.IO.Path.GetPathRoot(path), System.StringComparison.OrdinalIgnoreCase))
            {
                return path;
            }

            var relative = System.Uri.UnescapeDataString(baseUri.MakeRelativeUri(pathUri).ToString());
            return relative.Replace('/', System.IO.Path.DirectorySeparatorChar);
        }
    }
}

namespace UiPath.Activities.Presentation
{
    /// <summary>A button with a drop-down: picking an entry of its combo box is the button's action.</summary>
    public class SplitButtonControl : ContentControl
    {
        public SplitButtonControl() => Content = ContentComboBox;

        /// <summary>The entries offered; a designer fills it and handles its selection.</summary>
        public ComboBox ContentComboBox { get; } = new ComboBox();
    }
}
