using System;
using System.Activities.Presentation.View;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor
{
    /// <summary>
    /// An expression editor that also tells when its text is committed (Enter, focus leaving) and when
    /// editing is cancelled (Escape).
    /// </summary>
    public interface IExtendedExpressionEditorInstance : IExpressionEditorInstance
    {
        event EventHandler TextCommitted;

        event EventHandler EditingCanceled;
    }

    /// <summary>
    /// An expression editor shown in another application domain: its control travels as an add-in
    /// contract; its text and its events come back.
    /// </summary>
    public interface IExpressionEditorProxy : IDisposable
    {
        event EventHandler EditingCanceled;

        event EventHandler TextChanged;

        event EventHandler TextCommitted;

        IUIElementAddInContract AddInContract { get; }

        string Text { get; }

        void SetKeyboardFocus();
    }
}
