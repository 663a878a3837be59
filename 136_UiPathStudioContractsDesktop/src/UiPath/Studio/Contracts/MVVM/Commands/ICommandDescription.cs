namespace UiPath.Studio.Contracts.MVVM.Commands
{
    /// <summary>Describes a command that a part offers (such as a workflow transform) to the places that list commands.</summary>
    public interface ICommandDescription
    {
    }
}
