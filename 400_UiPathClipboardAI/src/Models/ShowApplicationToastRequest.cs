/*
 * Describes a toast for an optional UI target: a message, optional action choices with a default,
 * and callbacks for a chosen action or a cancel. The constructor is private, so instances come
 * from Create, whose optional arguments default to null. The display flags can be set afterwards,
 * with the spinner on by default.
 */
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.ClipboardAI.Models;

internal class ShowApplicationToastRequest
{
    private ShowApplicationToastRequest(IUiNodeX? target, string message, string[]? actions, string? defaultAction,
        Action<string>? onAction, Action? onCancel)
    {
        Target = target;
        Message = message;
        Actions = actions;
        DefaultAction = defaultAction;
        OnAction = onAction;
        OnCancel = onCancel;
    }

    public IUiNodeX? Target { get; }
    public string Message { get; }
    public string? DefaultAction { get; }
    public string[]? Actions { get; }
    public Action<string>? OnAction { get; }
    public Action? OnCancel { get; }
    public bool HasSpinner { get; set; } = true;
    public bool HasDownArrow { get; set; }
    public bool IsElementTarget { get; set; }

    public static ShowApplicationToastRequest Create(
        IUiNodeX? target,
        string message,
        string[]? actions = null,
        string? defaultAction = null,
        Action<string>? onAction = null,
        Action? onCancel = null)
    {
        return new ShowApplicationToastRequest(target, message, actions, defaultAction, onAction, onCancel);
    }
}
