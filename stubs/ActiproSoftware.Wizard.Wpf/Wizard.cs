// Stand-in for the wizard control: its pages are its items; the selected page is the one shown.
// The next and previous page commands move the selection (to the page that a page names as its
// next one, else the one after it). Its button container holds the finish button.
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/wizard", "ActiproSoftware.Windows.Controls.Wizard")]

namespace ActiproSoftware.Windows.Controls.Wizard
{
    /// <summary>The wizard's buttons; the finish button runs the finish command.</summary>
    public class WizardButtonContainer
    {
        public Button FinishButton { get; } = new Button { Command = WizardCommands.Finish };
    }

    public class Wizard : System.Windows.Controls.Primitives.Selector
    {
        public Wizard()
        {
            CommandBindings.Add(new CommandBinding(WizardCommands.NextPage, (s, e) => GoToNextPage(e.Parameter as WizardPage ?? SelectedItem as WizardPage)));
            CommandBindings.Add(new CommandBinding(WizardCommands.PreviousPage, (s, e) => SelectedIndex = Math.Max(0, SelectedIndex - 1)));
            CommandBindings.Add(new CommandBinding(WizardCommands.Finish, (s, e) => RaiseFinish(SelectedItem as WizardPage)));
            CommandBindings.Add(new CommandBinding(WizardCommands.Cancel, (s, e) => RaiseEvent(new System.Windows.RoutedEventArgs(CancelEvent, this))));
        }

        /// <summary>Raised by the finish command.</summary>
        public static readonly System.Windows.RoutedEvent FinishEvent = System.Windows.EventManager.RegisterRoutedEvent(
            nameof(Finish), System.Windows.RoutingStrategy.Bubble, typeof(System.Windows.RoutedEventHandler), typeof(Wizard));

        public event System.Windows.RoutedEventHandler Finish
        {
            add => AddHandler(FinishEvent, value);
            remove => RemoveHandler(FinishEvent, value);
        }

        /// <summary>Raised when the wizard is cancelled.</summary>
        public static readonly System.Windows.RoutedEvent CancelEvent = System.Windows.EventManager.RegisterRoutedEvent(
            nameof(Cancel), System.Windows.RoutingStrategy.Bubble, typeof(System.Windows.RoutedEventHandler), typeof(Wizard));

        public event System.Windows.RoutedEventHandler Cancel
        {
            add => AddHandler(CancelEvent, value);
            remove => RemoveHandler(CancelEvent, value);
        }

        /// <summary>Raised when another page is selected.</summary>
        public event EventHandler<WizardSelectedPageChangeEventArgs> SelectedPageChanged;

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            SelectedPageChanged?.Invoke(this, new WizardSelectedPageChangeEventArgs(
                e.RemovedItems.OfType<WizardPage>().FirstOrDefault(), e.AddedItems.OfType<WizardPage>().FirstOrDefault()));
        }

        /// <summary>The wizard's buttons.</summary>
        public WizardButtonContainer ButtonContainer { get; } = new WizardButtonContainer();

        public void GoToPage(WizardPage page)
        {
            if (page != null && Items.Contains(page))
            {
                SelectedItem = page;
            }
        }

        public void SetSelectedIndex(int index, WizardPageSelectionFlags flags) => SelectedIndex = index;

        /// <summary>The finish command: the page's finish event first (it bubbles to the wizard's handlers).</summary>
        private void RaiseFinish(WizardPage page)
        {
            if (page != null)
            {
                page.RaiseEvent(new System.Windows.RoutedEventArgs(FinishEvent, page));
            }
            else
            {
                RaiseEvent(new System.Windows.RoutedEventArgs(FinishEvent, this));
            }
        }

        private void GoToNextPage(WizardPage current)
        {
            var named = string.IsNullOrEmpty(current?.NextPage)
                ? null
                : Items.OfType<WizardPage>().FirstOrDefault(p => p.Name == current.NextPage);
            if (named != null)
            {
                SelectedItem = named;
            }
            else if (SelectedIndex + 1 < Items.Count)
            {
                SelectedIndex++;
            }
        }

        protected override bool IsItemItsOwnContainerOverride(object item) => item is WizardPage;

        protected override System.Windows.DependencyObject GetContainerForItemOverride() => new WizardPage();
    }

    /// <summary>The page left and the page selected.</summary>
    public class WizardSelectedPageChangeEventArgs : EventArgs
    {
        public WizardSelectedPageChangeEventArgs(WizardPage oldSelectedPage, WizardPage newSelectedPage)
        {
            OldSelectedPage = oldSelectedPage;
            NewSelectedPage = newSelectedPage;
        }

        public WizardPage OldSelectedPage { get; }

        public WizardPage NewSelectedPage { get; }
    }

    /// <summary>A page of a wizard, known by its name.</summary>
    public class WizardPage : ContentControl
    {
        public static readonly System.Windows.DependencyProperty CaptionProperty = System.Windows.DependencyProperty.Register(
            nameof(Caption), typeof(string), typeof(WizardPage));

        /// <summary>The page's title.</summary>
        public string Caption
        {
            get => (string)GetValue(CaptionProperty);
            set => SetValue(CaptionProperty, value);
        }

        public bool BackButtonEnabled { get; set; } = true;

        public bool BackButtonVisible { get; set; } = true;

        /// <summary>The name of the page that comes after this one, when it is not the next item.</summary>
        public string NextPage { get; set; }

        public static readonly System.Windows.DependencyProperty DescriptionProperty = System.Windows.DependencyProperty.Register(
            nameof(Description), typeof(string), typeof(WizardPage));

        public static readonly System.Windows.DependencyProperty FinishButtonEnabledProperty = System.Windows.DependencyProperty.Register(
            nameof(FinishButtonEnabled), typeof(bool), typeof(WizardPage), new System.Windows.PropertyMetadata(true));

        /// <summary>The text shown under the page's title.</summary>
        public string Description
        {
            get => (string)GetValue(DescriptionProperty);
            set => SetValue(DescriptionProperty, value);
        }

        public bool FinishButtonEnabled
        {
            get => (bool)GetValue(FinishButtonEnabledProperty);
            set => SetValue(FinishButtonEnabledProperty, value);
        }

        /// <summary>The wizard's finish event, raised on this page when the wizard finishes while it is shown.</summary>
        public event System.Windows.RoutedEventHandler Finish
        {
            add => AddHandler(Wizard.FinishEvent, value);
            remove => RemoveHandler(Wizard.FinishEvent, value);
        }
    }

    public static class WizardCommands
    {
        public static RoutedUICommand NextPage { get; } = new RoutedUICommand("Next", nameof(NextPage), typeof(WizardCommands));

        public static RoutedUICommand PreviousPage { get; } = new RoutedUICommand("Back", nameof(PreviousPage), typeof(WizardCommands));

        public static RoutedUICommand Finish { get; } = new RoutedUICommand("Finish", nameof(Finish), typeof(WizardCommands));

        public static RoutedUICommand Cancel { get; } = new RoutedUICommand("Cancel", nameof(Cancel), typeof(WizardCommands));
    }

    [Flags]
    public enum WizardPageSelectionFlags
    {
        None = 0,
        UpdatePreviousPageIfAlreadyFullyVisited = 1
    }
}
