namespace UiPath.Presentations.Activities.Design.Properties
{
    internal class Resources : UiPath_Presentations_Activities_Design
    {
    }
}
