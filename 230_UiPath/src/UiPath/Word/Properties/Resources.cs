/*
 * Subclasses UiPath_Word with only a parameterless constructor, adding no members.
 */
using System.Resources;
 
namespace UiPath.Word.Properties
{
    internal class Resources : UiPath_Word
    {
        public Resources()
            : base() { }
    }
}
