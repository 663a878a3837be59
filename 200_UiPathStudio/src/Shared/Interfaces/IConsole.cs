namespace UiPath.Shared.Interfaces
{
    /// <summary>The process's console, behind an interface for tests.</summary>
    public interface IConsole
    {
    }
}
