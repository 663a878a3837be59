/*
 * Holds the string values that name an object's kind: library collection, library, app, app
 * version, screen and element.
 */
namespace UiPath.Studio.ObjectBrowser.Models
{
    public static class ObjectType
    {
        public const string LibraryCollection = "LibraryCollection";
        public const string Library = "Library";
        public const string App = "App";
        public const string AppVersion = "AppVersion";
        public const string Screen = "Screen";
        public const string Element = "Element";
    }
}
