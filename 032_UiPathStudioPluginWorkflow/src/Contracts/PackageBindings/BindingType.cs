namespace UiPath.Studio.Plugin.Workflow.Contracts.PackageBindings;

/// <summary>
/// What a package binding stands for: a connection, or a property of an activity.
/// </summary>
public enum BindingType
{
    Connection,
    Property
}
