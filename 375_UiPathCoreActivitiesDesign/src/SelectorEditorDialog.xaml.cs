/*
 * Dialog for editing a UI selector both as raw text and as a list of attribute rows that can be
 * toggled or edited, with optional validation against a live on-screen element. An EditingModel
 * holds the selector. User edits reach the model through LostFocus and checkbox handlers. The
 * model's OnSelectorChanged, OnAttributeRemoved and OnLiveElement events flow back to refresh
 * Attributes, the text editor and IsLive.
 */
using Microsoft.Win32;
using System;
using System.Activities.Presentation;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

using UiPath.Core.Activities.Design.Helpers;

namespace UiPath.Core.Activities.Design
{
    public partial class SelectorEditorDialog : WorkflowElementDialog
    {
        /// <summary>
        /// Bound list of attribute rows. RefreshAttributeList rebuilds it from the model, and the
        /// OnAttributeRemoved handler trims it.
        /// </summary>
        public ObservableCollection<SelectorAttr> Attributes { get; set; }

        public string Selector {
            get { return _selector; }
            // Writes to the text editor only when the value differs, so text that came from the
            // editor itself is not reset. IsSelectorTopLevel is announced on every set; no change
            // is raised for Selector itself.
            set {
                if (value != _selector)
                {
                    _selector = value;
                    this.SelectorTextEditor.Text = value;
                }
                OnNotifyPropertyChanged("IsSelectorTopLevel");
            }
        }

        public string SelectorOnSingleLine
        {
            // Serializes the model's current selector rather than reading the editor text.
            get { return _editingModel.Selector.Serialize(); }
        }

        public bool IsLive {
            get
            {
                return _isLive;
            }
            set
            {
                if (_isLive == value) return;
                _isLive = value;
                OnNotifyPropertyChanged("IsLive");
            }
        }

        public bool IsSelectorTopLevel
        {
            get
            {
                // False while the model has not yet been created.
                if (_editingModel == null) return false;
                return _editingModel.IsEditingTopLevelSelector;
            }
        }
        private EditingModel _editingModel;
        private string _selector;
        private bool _isLive;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void OnNotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        public SelectorEditorDialog(string selector, EditingContext context)
        {
            Context = context;
            // Created before InitializeComponent so the XAML finds a collection to bind to.
            Attributes = new ObservableCollection<SelectorAttr>();
            InitializeComponent();

            _editingModel = new EditingModel(selector);
            // The text shown is the model's own string form of the selector, not the raw
            // constructor argument.
            Selector = _editingModel.SelectorString;
            RefreshAttributeList();

            // Removes only the first row whose Value matches. The bound is read once before any
            // removal, and the loop returns right after RemoveAt.
            _editingModel.OnAttributeRemoved += delegate (EditingModel em, string value) {
                for(int i = Attributes.Count, j = 0; i > j; j++ ) {
                    if (Attributes[j].Value == value) {
                        Attributes.RemoveAt(j);
                        return;
                    }
                }
            };

            _editingModel.OnLiveElement += delegate (EditingModel em, bool isLive) {
                this.IsLive = isLive;
            };

            // ValuesChanged rebuilds the rows; StringChanged pushes the model's string back into
            // Selector and the text editor.
            _editingModel.OnSelectorChanged += delegate (EditingModel em, EditingModel.SelectorChangeInfo info) {
                if (info.ValuesChanged) RefreshAttributeList();
                if (info.StringChanged)
                    this.Selector = em.SelectorString;
            };
        }

        private void ValidateTextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Validation runs only while the model reports a live element.
            if (!this.IsLive) return;

            // Moving focus to the expander takes it off any text box, so their LostFocus handlers
            // commit pending edits to the model before validation.
            this.AttributesExpander.Focus();
            EditingModel.ValidationStatus validationResult = _editingModel.ValidateLiveElement();
            // InvalidLiveElement shows nothing. A hierarchy and tag-number mismatch offers to
            // re-attach, and a Yes answer runs AttachToLiveElement.
            switch (validationResult)
            {
                case EditingModel.ValidationStatus.InvalidLiveElement:
                    break;
                case EditingModel.ValidationStatus.Ok:
                    NativeMessageBox.Show(LocalizationResources.strings.SelectorEditorDialog_SelectorIsValidMessage, NativeMessageBox.MessageBoxOptions.Information);
                    break;
                case EditingModel.ValidationStatus.Invalid:
                    NativeMessageBox.Show(LocalizationResources.strings.SelectorEditorDialog_ValuesDontMatchMessage, NativeMessageBox.MessageBoxOptions.Error);
                    break;
                case EditingModel.ValidationStatus.HierarchyAndTagNumberMismatch:
                    if (NativeMessageBox.Show(LocalizationResources.strings.SelectorEditorDialog_SelectorAndLiveElementOutOfSyncMessage, NativeMessageBox.MessageBoxOptions.InformationWithCancelButton) == NativeMessageBox.MessageBoxResult.Yes)
                    {
                        AttachToLiveElement();
                    }
                    break;
                default:
                    break;
            }
        }

        private void OpenUiExplorerTextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                this.AttributesExpander.Focus();
                // An absolute selector opens the explorer directly. A relative one also passes its
                // parent selector; when no parent exists, the user is asked to indicate an
                // element, and a refusal or a failed attach ends the handler.
                if (!_editingModel.IsEditingRelativeSelector)
                {
                    UiPath.Core.Setup.StartUiExplorer(_editingModel.Selector, null);
                }
                else
                {
                    if (!_editingModel.HasParentSelector)
                    {
                        if (!UiPath.NativeMessageBox.ShowQuestion(LocalizationResources.strings.SelectorEditorDialog_IndicateElementOnScreenQuestionMessage, "Question"))
                            return;
                        if (!AttachToLiveElement())
                            return;
                    }
                    UiPath.Core.Setup.StartUiExplorer(_editingModel.Selector, _editingModel.ParentSelector);
                }
            }
            catch (Exception ex)
            {
                AppLog.Instance.Error(ex);
                NativeMessageBox.ShowError(ex.Message, "Error");
            }
        }

        private void AttachToLiveTextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            AttachToLiveElement();
        }

        /// <summary>
        /// Replaces every row with the objects the model returns now, so earlier row objects are no
        /// longer in the list.
        /// </summary>
        public void RefreshAttributeList()
        {
            Attributes.Clear();
            foreach (SelectorAttr i in _editingModel.GetAttributes())
            {
                Attributes.Add(i);
            }
        }

        /// <summary>
        /// Lets the user pick an element on screen and attaches the model to it, returning true
        /// only when the attach succeeds. The host window is minimized and the main window hidden
        /// during selection. The finally block shows and restores them on every path, including a
        /// cancelled pick (SelectNode returning null) and errors.
        /// </summary>
        protected bool AttachToLiveElement()
        {
            UiPath.Core.Window mainWindow = null;
            try
            {
                // A failure getting the host window is ignored; the later steps then skip
                // minimizing and restoring.
                mainWindow = new UiPath.Core.Window(new WindowInteropHelper(System.Windows.Window.GetWindow(this)).Handle);
            }
            catch { }
            try
            {
                this.AttributesExpander.Focus();
                if (mainWindow != null)
                {
                    mainWindow.Minimize();
                }
                NativeWindow.HideMain();
                UiPath.Core.UiElement uiElement = UiPath.Core.UiElement.SelectNode(UiPath.Core.SelectionType.SelectElement, true);
                if (uiElement == null)
                {
                    return false;
                }
                // Copy taken before attaching so the user can be told when attaching changed the
                // selector.
                UiPath.Core.Selector oldSelector = _editingModel.Selector.Clone();
                if (!_editingModel.AttachToElement(uiElement))
                {
                    NativeMessageBox.Show(LocalizationResources.strings.SelectorEditorDialog_CouldNotAttachToLiveElementMessage, NativeMessageBox.MessageBoxOptions.Error);
                    return false;
                }
                if (!_editingModel.Selector.IsEqual(oldSelector))
                {
                    NativeMessageBox.ShowInfo(LocalizationResources.strings.SelectorEditorDialog_SelectorUpdatedMessage, "Info");
                }
                return true;
            }
            catch (Exception ex)
            {
                NativeMessageBox.ShowError(ex.Message, "Error");
                return false;
            }
            finally
            {
                NativeWindow.ShowMain();
                if (mainWindow != null)
                {
                    mainWindow.Restore();
                }
            }
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            if (checkBox == null) return;
            // The checkbox's Tag carries its attribute row; checkboxes without one are ignored.
            // The row's Value names the attribute to the model.
            SelectorAttr selAttr = checkBox.Tag as SelectorAttr;
            if (selAttr == null) return;
            selAttr.IsSelected = true;
            _editingModel.ChangeActive(selAttr.Value, true);
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            if (checkBox == null) return;
            SelectorAttr selAttr = checkBox.Tag as SelectorAttr;
            if (selAttr == null) return;
            selAttr.IsSelected = false;
            _editingModel.ChangeActive(selAttr.Value, false);
        }

        private void SelectorValueTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textbox = sender as TextBox;
            if (textbox == null) return;
            SelectorAttr selAttr = textbox.Tag as SelectorAttr;
            if (selAttr == null) return;
            // Passes the row's OldValue and current Value to the model as the old and new values.
            string newValue = selAttr.Value;
            string oldValue = selAttr.OldValue;
            _editingModel.ChangeValues(oldValue, newValue);
        }

        private void SelectorText_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Setting Selector to the editor's own text leaves the editor untouched. Any
                // exception from SetSelector reports a syntax error and restores the model's last
                // string.
                this.Selector = this.SelectorTextEditor.Text;
                _editingModel.SetSelector(this.Selector);
            }
            catch
            {
                NativeMessageBox.Show(LocalizationResources.strings.SelectorEditorDialog_InputASyntacticallyCorrectSelectorMessage, NativeMessageBox.MessageBoxOptions.Error);
                this.Selector = _editingModel.SelectorString;
            }
        }
    }
}
