/*
 * Gives the UiPath_Presentations_Activities resource class the name Resources within this
 * namespace.
 */
namespace UiPath.Presentations.Activities.Properties
{
    internal class Resources : UiPath_Presentations_Activities
    { }
}
