/*
 * An internal Resources class that inherits the UiPath_Presentations resource type unchanged.
 */
namespace UiPath.Presentations.Properties {
    internal class Resources: UiPath_Presentations {
    }
}
