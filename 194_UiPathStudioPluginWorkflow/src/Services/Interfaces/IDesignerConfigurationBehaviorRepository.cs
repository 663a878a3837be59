namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces;

/// <summary>
/// Behavior factories registered by other parts of the plug-in for a designer configuration
/// property, looked up by that property's name.
/// </summary>
public interface IDesignerConfigurationBehaviorRepository
{
    /// <summary>
    /// The factories registered for the calling property, in registration order; none when nothing
    /// was registered for it.
    /// </summary>
    IEnumerable<Func<object>> EnumerateBehaviorFactories([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null);

    void RegisterBehaviorFactory(string propertyName, Func<object> behaviorFactory);
}
