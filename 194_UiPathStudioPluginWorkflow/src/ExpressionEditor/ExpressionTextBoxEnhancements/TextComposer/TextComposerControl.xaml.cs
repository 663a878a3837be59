/*
 * Hosts a rich text editor in which a composed string is edited as a document of text runs and
 * expression elements, and keeps the bound composer view model's placeholder text in sync with it.
 * A DataContext change rebuilds the document from that view model's placeholder text and swaps the
 * popup button. Each later edit is reprocessed at the changed position and serialized back into
 * CurrentTextWithPlaceholders. The _alreadyProcessingChanges flag is shared by both paths so that
 * document rewrites made here do not loop back through the text-changed handler.
 */
using System.Activities.Presentation.View;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.AdvancedExpressionPreview;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.TextComposer
{
    public partial class TextComposerControl
    {
        /// <summary>
        /// Kept so the ExpressionActionTriggered subscription can be removed again when the
        /// DataContext changes.
        /// </summary>
        private BaseComposerPopupButtonViewModel _currentPopupViewModel;
        private BaseComposerViewModel _currentViewModel;
        /// <summary>
        /// Re-entrancy guard, set while this control itself rewrites the document so
        /// Editor_TextChanged ignores the events that rewrite raises.
        /// </summary>
        private bool _alreadyProcessingChanges;

        public TextComposerControl()
        {
            InitializeComponent();

            DataObject.AddPastingHandler(Editor, OnPaste);
            DataObject.AddCopyingHandler(Editor, OnCopy);
            Loaded += TextComposerControl_Loaded;
            Editor.TextChanged += Editor_TextChanged;
            DataContextChanged += TextComposerControl_DataContextChanged;
        }

        private void TextComposerControl_Loaded(object sender, RoutedEventArgs e)
        {
            Editor.CaretPosition = Editor.Document.ContentEnd;
            Editor.Focus();
        }

        protected void OnCopy(object o, DataObjectCopyingEventArgs e)
        {
            e.HandleUserFacingCopyEvent(Editor.Selection.Start, Editor.Selection.End);
        }

        protected void OnPaste(object o, DataObjectPastingEventArgs e)
        {
            // Only Unicode text is inserted, replacing the current selection; any other clipboard
            // format inserts nothing.
            if (e.DataObject.GetDataPresent(DataFormats.UnicodeText))
            {
                var dataText = (string)e.DataObject.GetData(DataFormats.UnicodeText);
                Editor.Selection.Text = dataText;
            }

            // The default paste is always cancelled, so formatting from the clipboard source never
            // enters the document.
            e.CancelCommand();
            e.Handled = true;
        }

        private void Editor_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_alreadyProcessingChanges)
            {
                return;
            }

            _alreadyProcessingChanges = true;
            // With no recorded changes the guard must be cleared before returning, or every later
            // edit would be ignored.
            if (!e.Changes.Any())
            {
                _alreadyProcessingChanges = false;
                return;
            }

            // Only the offset of the first change is used to locate the element to reprocess.
            var changedPosition = Editor.Document.ContentStart.GetPositionAtOffset(e.Changes.First().Offset);
            var changedElement = changedPosition.Parent as ContentElement;
            using (Editor.DeclareChangeBlock())
            {
                var expressionElement = changedElement.ProcessContentElement(_currentViewModel.ExpressionService, _currentViewModel.VariableContext, Editor.CaretPosition);
                // Moves the caret to the position returned for a processed expression element, or
                // leaves it where it was when none is returned.
                Editor.CaretPosition = expressionElement ?? Editor.CaretPosition;
                UpdatePropertyText();
            }
            _alreadyProcessingChanges = false;
            Editor.Focus();
        }

        private void UpdatePropertyText()
        {
            // Serializes the whole document with no conversion options into placeholder form, the
            // same text the DataContext handler parses back into a document.
            _currentViewModel.CurrentTextWithPlaceholders = Editor.Document.ContentStart.TextFromPointers(Editor.Document.ContentEnd, null);
        }

        private void TextComposerControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (_currentPopupViewModel != null)
            {
                _currentPopupViewModel.ExpressionActionTriggered -= ExpressionActionTriggered;
            }
            _currentViewModel = DataContext as BaseComposerViewModel;
            _currentPopupViewModel = _currentViewModel?.PopupButtonViewModel;
            if (_currentViewModel != null)
            {
                // The guard stays set while the document is replaced, so the rebuilt content is
                // not reprocessed and written back to the view model.
                _alreadyProcessingChanges = true;
                Editor.Document = ContentElementHelper.GenerateDocumentFromExpressionWithPlaceholders(_currentViewModel.CurrentTextWithPlaceholders, _currentViewModel.ExpressionService, _currentViewModel.VariableContext);
                _alreadyProcessingChanges = false;
            }
            if (_currentPopupViewModel != null)
            {
                _currentPopupViewModel.ExpressionActionTriggered += ExpressionActionTriggered;
                PopupButtonHost.Content = new ExpressionPopupButton.ExpressionPopupButton(_currentPopupViewModel);
            }
            else
            {
                PopupButtonHost.Content = null;
            }
        }

        private void ExpressionActionTriggered(object sender, string e)
        {
            Editor.Selection.Text = e;
        }
    }
}
