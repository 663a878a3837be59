namespace UiPath.Studio.Workflow.Shared.Presentation
{
    /// <summary>
    /// A property as its editor shows it: its name and its description.
    /// </summary>
    public interface IPropertyViewModel
    {
        string DisplayName { get; }

        string Description { get; }
    }
}
