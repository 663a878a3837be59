using System.Activities;
using System.Activities.Expressions;
using System.Activities.Presentation.Model;
using System.Windows;
using System.Windows.Controls;

namespace UiPath.SelectorEditor
{
    /// <summary>
    /// The selector being edited for an activity: the text of its selector argument (a literal, else empty), and, once
    /// saved, the new argument.
    /// </summary>
    public class SelectorEditorViewModel
    {
        public SelectorEditorViewModel(ModelItem activityModelItem, InArgument<string> selectorArgument)
        {
            ActivityModelItem = activityModelItem;
            SelectorArgument = selectorArgument;
            SelectorText = (selectorArgument?.Expression as Literal<string>)?.Value ?? string.Empty;
        }

        public ModelItem ActivityModelItem { get; }

        public InArgument<string> SelectorArgument { get; private set; }

        public string SelectorText { get; set; }

        /// <summary>True once <see cref="Save"/> ran; the caller then writes <see cref="SelectorArgument"/> back.</summary>
        public bool SaveChanges { get; private set; }

        /// <summary>Keeps the edited text as a literal selector argument (none for blank text).</summary>
        public void Save()
        {
            SelectorArgument = string.IsNullOrWhiteSpace(SelectorText) ? null : new InArgument<string>(SelectorText);
            SaveChanges = true;
        }
    }

    /// <summary>The selector editor window: the selector text, Save and Cancel.</summary>
    public class SelectorEditor : System.Windows.Window
    {
        public SelectorEditor(SelectorEditorViewModel viewModel, System.Windows.Window owner)
        {
            Owner = owner;
            Title = "Selector Editor";
            Width = 600;
            Height = 300;
            WindowStartupLocation = owner == null ? WindowStartupLocation.CenterScreen : WindowStartupLocation.CenterOwner;

            var text = new TextBox { Text = viewModel.SelectorText, AcceptsReturn = true, TextWrapping = TextWrapping.Wrap };
            var save = new Button { Content = "Save", IsDefault = true, MinWidth = 75 };
            var cancel = new Button { Content = "Cancel", IsCancel = true, MinWidth = 75 };
            save.Click += (sender, e) =>
            {
                viewModel.SelectorText = text.Text;
                viewModel.Save();
                Close();
            };
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(save);
            buttons.Children.Add(cancel);
            DockPanel.SetDock(buttons, Dock.Bottom);
            var panel = new DockPanel();
            panel.Children.Add(buttons);
            panel.Children.Add(text);
            Content = panel;
        }
    }
}
