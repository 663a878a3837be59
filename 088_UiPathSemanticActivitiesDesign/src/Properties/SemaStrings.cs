/*
 * Public subclass of UiPath_Semantic that adds no members and exposes the inherited ones under the
 * SemaStrings name.
 */
namespace UiPath.Semantic.Activities.Design.Properties
{
    public class SemaStrings : UiPath_Semantic
    {
    }
}
