/*
 * Shows a message as an owned, draggable window whose content comes from the view model, and
 * records which button closed it.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using UiPath.Agent.Utilities;
using UiPath.Agent.ViewModels;

namespace UiPath.Agent.Views
{
    /// <summary>
    /// Interaction logic for MessageBoxWindow.xaml
    /// </summary>
    public partial class MessageBoxWindow : Window
    {
        public MessageBoxResult Result { get; private set; }

        public MessageBoxWindow(Window owner, MessageBoxViewModel viewModel)
        {
            Owner = owner;
            DataContext = viewModel;

            InitializeComponent();

            MouseLeftButtonDown += (o, e) => DragMove();            
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Each button's Tag holds its MessageBoxResult; Result stays None when the window is
            // closed any other way.
            Result = (MessageBoxResult) (sender as FrameworkElement)?.Tag;
            Close();
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new MessageBoxWindowAutomationPeer(this);
        }
    }

    public class MessageBoxWindowAutomationPeer : WindowAutomationPeer
    {
        public MessageBoxWindowAutomationPeer(Window owner) : base(owner)
        {
        }

        /// <summary>
        /// UI Automation clients see this fixed class name instead of the default one for a WPF
        /// window.
        /// </summary>
        protected override string GetClassNameCore()
        {
            return "#32770";
        }
    }
}
