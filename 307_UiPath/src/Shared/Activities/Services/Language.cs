/*
 * Expression languages with fixed values: Visual Basic is 0 and C# is 1.
 */
namespace UiPath.Shared.Activities.Services
{
    public enum Language
    {
        VisualBasic = 0,
        CSharp = 1,
    }
}
