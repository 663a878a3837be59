namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces;

/// <summary>
/// A service in the workflow domain that calls back into the primary domain: the proxy there
/// connects itself once it has reached the service.
/// </summary>
public interface IDuplexService<in TCallback>
{
    void Connect(TCallback callback);
}
