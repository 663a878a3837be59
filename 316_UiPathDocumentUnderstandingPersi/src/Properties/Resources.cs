/*
 * Provides an instantiable subclass of the resource class that adds only a public constructor.
 */
namespace UiPath.DocumentUnderstanding.Persistence.Properties
{
    internal class Resources : UiPath_DocumentUnderstanding_Persistence
    {
        public Resources()
        {
        }
    }
}
