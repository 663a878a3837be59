/*
 * The two expression languages: Visual Basic, with value 0, and C#, with value 1.
 */
namespace UiPath.Shared.Activities.Services;

public enum Language
{
    VisualBasic,
    CSharp
}
