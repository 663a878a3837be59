/*
 * Two wrappers relay an expression editor's three events (text changed, text committed, editing
 * canceled) to their own subscribers, raising each again with the wrapper as sender.
 * ExpressionEditorProxy wraps an editor instance: it moves the editor's host control into a new
 * Border, wraps that Border in a focusable add-in contract, and exposes the editor's text.
 * ExpressionEditorEventsProxy sits on an IExpressionEditorProxy and repeats the same relay, so
 * listeners can subscribe to it instead. Both subscribe in their constructors and unsubscribe only
 * in Dispose(true), so until then the wrapped source holds a reference to the wrapper.
 */
using System;
using System.Activities.Presentation.View;
using System.Windows.Controls;
using System.Windows.Input;
using UiPath.Studio.Plugin.Workflow.Services;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor
{
    
    public class ExpressionEditorEventsProxy : MarshalByRefServiceBase
    {
        /// <summary>
        /// Source of the relayed events; this object stays subscribed to it until Dispose(true)
        /// runs.
        /// </summary>
        private readonly IExpressionEditorProxy _editorProxy;

        public ExpressionEditorEventsProxy(IExpressionEditorProxy editorProxy)
        {
            _editorProxy = editorProxy;
            // Handlers are attached at construction, so events relay from the first change on;
            // Dispose must remove these same three handlers.
            _editorProxy.TextChanged += OnTextChanged;
            _editorProxy.TextCommitted += OnTextCommited;
            _editorProxy.EditingCanceled += OnEditingCanceled;
        }
        public event EventHandler EditingCanceled;

        public event EventHandler TextChanged;

        public event EventHandler TextCommitted;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _editorProxy.TextChanged -= OnTextChanged;
                _editorProxy.TextCommitted -= OnTextCommited;
                _editorProxy.EditingCanceled -= OnEditingCanceled;
            }

            base.Dispose(disposing);
        }

        private void OnTextChanged(object sender, EventArgs e)
        {
            // The sender is replaced with this wrapper while the event args pass through
            // unchanged; with no listeners the null-conditional call does nothing.
            TextChanged?.Invoke(this, e);
        }

        private void OnEditingCanceled(object sender, EventArgs e)
        {
            EditingCanceled?.Invoke(this, e);
        }

        private void OnTextCommited(object sender, EventArgs e)
        {
            TextCommitted?.Invoke(this, e);
        }
    }
    public class ExpressionEditorProxy : MarshalByRefServiceBase, IExpressionEditorProxy, IDisposable
    {
        /// <summary>
        /// Creation signature that builds a proxy from an editor instance and returns it as the
        /// interface.
        /// </summary>
        public delegate IExpressionEditorProxy Factory(IExtendedExpressionEditorInstance editor);
        private readonly IExtendedExpressionEditorInstance _editor;
        /// <summary>
        /// Border created by SetupParent; it stays null when the editor had no host control at
        /// construction.
        /// </summary>
        private Decorator _parent;

        public ExpressionEditorProxy(IExtendedExpressionEditorInstance editor)
        {
            _editor = editor;

            var view = _editor.HostControl;
            // Without a host control no Border is built and AddInContract stays null, but events
            // are still attached below.
            if (view != null)
            {
                SetupParent(view);
                AddInContract = new UIElementAddInContract(_parent).MakeFocusable();
            }

            AttachEvents();
        }

        public event EventHandler EditingCanceled;

        public event EventHandler TextChanged;

        public event EventHandler TextCommitted;

        /// <summary>
        /// Null when the editor's HostControl was null at construction.
        /// </summary>
        public IUIElementAddInContract AddInContract { get; }

        public string Text
        {
            get
            {
                return _editor.Text;
            }
        }

        public void SetKeyboardFocus()
        {
            // Reads HostControl again on each call rather than using the control captured in the
            // constructor.
            Keyboard.Focus(_editor.HostControl);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Events are detached first so nothing is relayed while teardown runs; emptying
                // the Border then frees the host control to take another parent, and a null
                // AddInContract makes the cast null so its Dispose is skipped.
                DetachEvents();
                DetachFromVisualTree(_parent);
                ((IDisposable)AddInContract)?.Dispose();
            }
            base.Dispose(disposing);
        }

        private void AttachEvents()
        {
            _editor.TextChanged += OnTextChanged;
            _editor.TextCommitted += OnTextCommitted;
            _editor.EditingCanceled += OnEditingCanceled;
        }

        private void DetachEvents()
        {
            _editor.TextChanged -= OnTextChanged;
            _editor.TextCommitted -= OnTextCommitted;
            _editor.EditingCanceled -= OnEditingCanceled;
        }

        /// <summary>
        /// Null is tolerated, which covers a proxy built without a host control.
        /// </summary>
        private void DetachFromVisualTree(Decorator currentParent)
        {
            if (currentParent != null)
            {
                currentParent.Child = null;
            }
        }

        private void OnEditingCanceled(object sender, EventArgs e)
        {
            EditingCanceled?.Invoke(this, e);
        }

        private void OnTextChanged(object sender, EventArgs e)
        {
            TextChanged?.Invoke(this, e);
        }

        private void OnTextCommitted(object sender, EventArgs e)
        {
            TextCommitted?.Invoke(this, e);
        }

        /// <summary>
        /// A WPF element can have only one logical parent, so a Decorator already holding the view
        /// must give it up before the new Border can take it; parents of other types are left in
        /// place.
        /// </summary>
        private void SetupParent(Control view)
        {
            // remove from parent first
            if (view.Parent is Decorator currentParent)
            {
                DetachFromVisualTree(currentParent);
            }
            _parent = new Border();
            _parent.Child = view;
        }
    }
}
