using System.Activities;

namespace UiPath.Studio.Plugin.Workflow.Presentation;

/// <summary>
/// Questions about the argument types (InArgument, OutArgument, InOutArgument and their generic forms)
/// that widgets edit.
/// </summary>
public static class ArgumentHelper
{
    /// <summary>Whether the type is an argument type; null is none.</summary>
    public static bool IsArgumentType(Type type) => type != null && typeof(Argument).IsAssignableFrom(type);
}
