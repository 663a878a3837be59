namespace UiPath.Studio.Contracts.Desktop
{
    /// <summary>
    /// An action offered to the user as a button.
    /// </summary>
    public class ButtonDescription : ActionControlDescription
    {
    }
}
