/*
 * Expression language. VisualBasic is 0 and so is the default.
 */
namespace UiPath.Shared.Activities.Services
{
    public enum Language
    {
        VisualBasic,
        CSharp
    }
}
