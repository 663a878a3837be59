namespace UiPath.Shared.Activities.Services
{
    /// <summary>The language of the project's expressions, as the design API numbers it.</summary>
    public enum Language
    {
        VisualBasic,
        CSharp
    }
}
