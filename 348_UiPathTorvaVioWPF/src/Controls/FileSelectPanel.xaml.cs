/*
 * Provides a file picker control that holds the chosen file paths in the Filenames dependency
 * property. Opening the file dialog, through OpenFilesCommand or by focusing the text box, appends
 * each chosen path, and removing an item deletes it. Every change passes through FilenamesChanged,
 * which drops duplicate entries and raises PropertyChanged for the count label and the has-files
 * flag. Those two are computed from Filenames and have no storage of their own. The control also
 * exposes placeholder text, which defaults to a resource string, and a ListIsShown flag.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using UiPath.TorvaVio.Utils.FileSystem;
using UiPath.TorvaVio.WPF.Properties;

namespace UiPath.TorvaVio.WPF.Controls
{
    /// <summary>
    /// Interaction logic for FileSelectPanel.xaml.
    /// </summary>
    public partial class FileSelectPanel : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// The default placeholder comes from the resource class, and the getter calls ToString on
        /// the stored value.
        /// </summary>
        public static readonly DependencyProperty PlaceholderTextProperty =
            DependencyProperty.Register(nameof(PlaceholderText), typeof(string), typeof(FileSelectPanel), new PropertyMetadata(UiPath_TorvaVio_WPF.SelectFilesPlaceholder));

        public static readonly DependencyProperty FilenamesProperty =
            DependencyProperty.Register(nameof(Filenames), typeof(ObservableCollection<string>), typeof(FileSelectPanel), new PropertyMetadata(OnChangeFilenamesProperty));

        /// <summary>
        /// A plain flag with no change callback; it is exposed only for bindings.
        /// </summary>
        public static readonly DependencyProperty ListIsShownProperty =
            DependencyProperty.Register(nameof(ListIsShown), typeof(bool), typeof(FileSelectPanel));

        public FileSelectPanel()
        {
            // The command is created before InitializeComponent, and this property raises no
            // change notice, so the command must already exist when XAML bindings first read it.
            OpenFilesCommand = new RelayCommand(() => { OpenFiles(); });
            InitializeComponent();
            // The control's content uses the control as its DataContext, so bindings on the control
            // from outside still resolve against the parent's data.
            ((FrameworkElement)Content).DataContext = this;
        }

        public string PlaceholderText
        {
            get
            {
                return GetValue(PlaceholderTextProperty).ToString();
            }

            set
            {
                SetValue(PlaceholderTextProperty, value);
            }
        }

        public ObservableCollection<string> Filenames
        {
            get
            {
                return (ObservableCollection<string>)GetValue(FilenamesProperty);
            }
            set
            {
                SetValue(FilenamesProperty, value);
                // Setting through the CLR property runs FilenamesChanged both here and through the
                // property callback. A second run of deduplication gives the same result, so only
                // the notifications repeat.
                FilenamesChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Covers values set without the CLR setter, such as by a binding or by SetValue.
        /// </summary>
        private static void OnChangeFilenamesProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((FileSelectPanel)d).FilenamesChanged();
        }

        public bool ListIsShown
        {
            get
            {
                return (bool)GetValue(ListIsShownProperty);
            }

            set
            {
                SetValue(ListIsShownProperty, value);
            }
        }

        public string SelectedFilesLabel
        {
            get
            {
                // Example: three files give the SelectedFilesCount format filled with 3; a null
                // list counts as 0.
                return string.Format(UiPath_TorvaVio_WPF.SelectedFilesCount, Filenames?.Count ?? 0);
            }
        }

        public bool IsFileSelected
        {
            get
            {
                return Filenames != null && Filenames.Count > 0;
            }
        }

        public ICommand OpenFilesCommand { get; set; }

        private void OpenFiles()
        {
            var selectFilesDialog = new OpenFileDialog
            {
                Multiselect = true,
            };

            // ShowDialog returns false or null when the user cancels, and nothing is added then.
            if (selectFilesDialog.ShowDialog() != true)
            {
                return;
            }

            // Each chosen path goes through FileSystemUtils.TryMakePathRelativeToCurrentDirectory
            // before it is added.
            var relativePaths = selectFilesDialog.FileNames.Select(FileSystemUtils.TryMakePathRelativeToCurrentDirectory);
            foreach (string name in relativePaths)
            {
                AppendFile(name);
            }
        }

        private void AppendFile(string name)
        {
            if (Filenames == null)
            {
                // Creating the collection goes through the setter, which fires the change callback
                // before the first Add.
                Filenames = new ObservableCollection<string>();
            }

            Filenames.Add(name);
            FilenamesChanged();
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Focus moves to the button before the dialog opens, so the text box acts only as a
            // trigger for the file dialog.
            OpenFilesButton.Focus();
            if (OpenFilesCommand.CanExecute(null))
            {
                OpenFilesCommand.Execute(null);
            }
        }

        private void RemoveFileItem(object sender, RoutedEventArgs e)
        {
            // Each list item's DataContext is its path string. Remove deletes the first equal
            // entry, which after deduplication is the only one.
            string pathToRemove = (string)((FrameworkElement)sender).DataContext;
            Filenames.Remove(pathToRemove);
            FilenamesChanged();
        }

        private void FilenamesChanged()
        {
            if (Filenames != null)
            {
                // Example: [a, b, a] gives two distinct items against a count of three, so the
                // collection is cleared and refilled with the distinct items. A list without
                // duplicates is left alone, which avoids extra CollectionChanged events.
                var items = Filenames.Distinct().ToList();
                if (items.Count != Filenames.Count)
                {
                    Filenames.Clear();
                    foreach (var item in items)
                    {
                        Filenames.Add(item);
                    }
                }
            }

            NotifyPropChange(nameof(IsFileSelected));
            NotifyPropChange(nameof(SelectedFilesLabel));
        }

        private void NotifyPropChange(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
