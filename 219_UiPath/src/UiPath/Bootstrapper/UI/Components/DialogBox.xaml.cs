/*
 * A modal message window, shown through Prompt. The constructors store the type and button set and
 * fill in the header and message. Later, OnApplyTemplate looks up the template parts and uses that
 * stored state to apply the border brush, icon, title and button visibility. For that reason the
 * type and buttons must be set before the template is applied. The button handlers set
 * DialogResult and close the window, so Prompt returns true for Ok or Yes and false for No, Cancel
 * or the template close button.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using UiPath.Bootstrapper.UI.Extensions;
using UiPath.Bootstrapper.UI.Localization;

namespace UiPath.Bootstrapper.UI.Components
{
    /// <summary>
    /// Interaction logic for DialogBox.xaml
    /// </summary>
    public partial class DialogBox : Window
    {
        /// <summary>
        /// Resource keys that ApplyTypeChanges passes to FindResource; each dialog type pairs a
        /// border brush key with an icon key.
        /// </summary>
        private const string ErrorBrushName = "RedErrorBrush";
        private const string ErrorIconName = "ErrorIcon";

        private const string WarningBrushName = "YellowWarningBrush";
        private const string WarningIconName = "WarningIcon";

        private const string InfoBrushName = "MainUiBlueBrush";
        private const string InfoIconName = "InfoIcon";

        /// <summary>
        /// Kept from the constructor so that OnApplyTemplate, which runs later, can style the
        /// window; the parameterless constructor leaves both at their enum defaults.
        /// </summary>
        private DialogBoxType _type;
        private DialogBoxButtons _buttons;

        /// <summary>
        /// Template parts filled in OnApplyTemplate; each is null when the template has no part
        /// with that name.
        /// </summary>
        private Button _closeButton;
        private Border _headerBar;
        private Image _headerIcon;

        public DialogBox()
        {
            InitializeComponent();

            // Centres the window over Owner, which the owner-taking constructor sets only when a
            // non-null window is passed.
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        public DialogBox(string header, string message, DialogBoxType type, DialogBoxButtons buttons) : this()
        {
            _type = type;
            _buttons = buttons;

            // Blank header and message get collapsed
            HeaderTextBox.Text = header;
            // A header that is null, empty or only whitespace collapses its row; for example, the
            // message-only Prompt passes string.Empty, so no header shows.
            HeaderTextBox.Visibility = string.IsNullOrWhiteSpace(header)
                 ? Visibility.Collapsed
                 : Visibility.Visible;

            // The message goes through the hyperlink formatter rather than being assigned as plain
            // text, and is collapsed the same way when it is blank.
            TextBlockHyperlink.SetFormattedText(MessageTextBox, message);
            MessageTextBox.Visibility = string.IsNullOrWhiteSpace(message)
                 ? Visibility.Collapsed
                 : Visibility.Visible;
        }

        public DialogBox(Window owner, string header, string message, DialogBoxType type, DialogBoxButtons buttons)
            : this(header, message, type, buttons)
        {
            if (owner != null)
            {
                Owner = owner;
            }
        }

        /// <summary>Prompt the user</summary>
        /// <param name="message">A message to show the user</param>
        /// <param name="type">The type of message box</param>
        /// <param name="buttons">The buttons to display for user input</param>
        /// <returns>true if the Ok or Yes button was pressed, false otherwise.</returns>
        public static bool Prompt(Window owner, string message,  DialogBoxType type, DialogBoxButtons buttons)
        {
            // Delegates with an empty header, which the constructor then collapses.
            return Prompt(owner, string.Empty, message, type, buttons);
        }

        /// <summary>Prompt the user</summary>
        /// <param name="header">An optional header to show the user</param>
        /// <param name="message">A message to show the user</param>
        /// <param name="type">The type of message box</param>
        /// <param name="buttons">The buttons to display for user input</param>
        /// <returns>true if the Ok or Yes button was pressed, false otherwise.</returns>
        public static bool Prompt(Window owner, string header, string message, DialogBoxType type, DialogBoxButtons buttons)
        {
            var msgBox = new DialogBox(owner, header, message, type, buttons);
            // ShowDialog returns a nullable result, and a missing value is treated as false, so
            // only the Ok and Yes handlers make this return true.
            return msgBox.ShowDialog() ?? false;
        }

        public override void OnApplyTemplate()
        {
            // GetTemplateChild returns null for a missing part; the direct casts throw only if a
            // part has an unexpected type.
            _closeButton = (Button)GetTemplateChild("CloseButton");
            _headerBar = (Border)GetTemplateChild("PART_HeaderBar");
            _headerIcon = (Image)GetTemplateChild("HeaderIcon");

            if (_closeButton != null)
            {
                // The template close button counts as Cancel and gives a false dialog result.
                _closeButton.Click += BtnCancel_Click;
            }

            if (_headerBar != null)
            {
                // Lets the user move the window by pressing and dragging on the header bar.
                _headerBar.MouseLeftButtonDown += (s, e) => DragMove();
            }

            // Styling runs after the parts are fetched, because ApplyTypeChanges writes to
            // _headerIcon.
            ApplyTypeChanges();
            ApplyButtonChanges();

            base.OnApplyTemplate();
        }

        private void ApplyTypeChanges()
        {
            // Any type other than Error, Warning or Info keeps the template's own brush, icon and
            // title.
            switch (_type)
            {
                default:
                    break;
                case DialogBoxType.Error:
                    BorderBrush = FindResource(ErrorBrushName) as Brush;
                    // The icon is looked up from the image element, so resources in its scope and
                    // in its ancestors' scopes are found.
                    _headerIcon.Source = _headerIcon.FindResource(ErrorIconName) as ImageSource;
                    Title = Localization.Resources.Error;
                    break;
                case DialogBoxType.Warning:
                    BorderBrush = FindResource(WarningBrushName) as Brush;
                    _headerIcon.Source = _headerIcon.FindResource(WarningIconName) as ImageSource;
                    Title = Localization.Resources.Warning;
                    break;
                case DialogBoxType.Info:
                    BorderBrush = FindResource(InfoBrushName) as Brush;
                    _headerIcon.Source = _headerIcon.FindResource(InfoIconName) as ImageSource;
                    Title = Localization.Resources.Info;
                    break;
            }
        }

        private void ApplyButtonChanges()
        {
            // collapsed = default, so we don't have to specify it for the others

            switch (_buttons)
            {
                // Buttons start collapsed in markup, so an unlisted value shows none of the four
                // buttons.
                default:
                    break;
                case DialogBoxButtons.Ok:
                    BtnOk.Visibility = Visibility.Visible;
                    break;
                case DialogBoxButtons.OkLogs:
                    BtnOk.Visibility = Visibility.Visible;
                    // The logs button appears only for errors; OkLogs with a Warning or Info type
                    // looks the same as plain Ok.
                    BtnLogs.Visibility = _type == DialogBoxType.Error 
                        ? Visibility.Visible 
                        : Visibility.Collapsed;
                    break;
                case DialogBoxButtons.OkCancel:
                    BtnOk.Visibility = Visibility.Visible;
                    BtnCancel.Visibility = Visibility.Visible;
                    break;
                case DialogBoxButtons.YesNo:
                    BtnYes.Visibility = Visibility.Visible;
                    BtnNo.Visibility = Visibility.Visible;
                    break;
            }
        }

        private void BtnLogs_Click(object sender, RoutedEventArgs e)
        {
            OpenLogFile();
        }

        private void OpenLogFile()
        {
            // Nothing happens when no bundle log path is known; otherwise Process.Start hands the
            // path to the shell to open. In both cases the dialog stays open.
            if (string.IsNullOrWhiteSpace(InstallManager.BundleLogPath))
            {
                return;
            }

            Process.Start(InstallManager.BundleLogPath);
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a modal window ends ShowDialog with that value; Yes shares
            // this true outcome.
            DialogResult = true;
            Close();
        }

        private void BtnYes_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void BtnNo_Click(object sender, RoutedEventArgs e)
        {
            // No and Cancel both give false, so callers cannot tell them apart from the return
            // value.
            DialogResult = false;
            Close();
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
