/*
 * A prerequisite exposes a single Initialize step that takes no arguments and returns nothing.
 */
namespace UiPath.IntelligentOCR.Activities.Prerequisites
{
    internal interface IPrerequisite
    {
        void Initialize();
    }
}
