/*
 * Subclasses UiPath_IntelligentOCR_Activities with no members of its own, so the inherited static
 * strings can be reached through the name Resources.
 */
using UiPath.IntelligentOCR.Activities.Properties;

namespace UiPath.IntelligentOCR.Activities.Properties
{
    public class Resources : UiPath_IntelligentOCR_Activities
    {
    }
}
