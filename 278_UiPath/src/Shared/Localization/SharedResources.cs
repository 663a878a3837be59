/*
 * Exposes the UiPath_System_Activities resources under a shared type name, adding no members.
 */
using UiPath.Activities.System.Properties;

namespace UiPath.Shared.Localization
{
    public class SharedResources : UiPath_System_Activities
    {
    }
}
