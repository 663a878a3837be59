namespace UiPath.Shared.Activities.ConnectionService.Contracts;

/// <summary>
/// An activity that uses a connection and keeps its bindings itself.
/// </summary>
public interface IConnectionServiceActivity : IConnectionServiceActivityWithoutBindings, IBindingsActivity
{
}
