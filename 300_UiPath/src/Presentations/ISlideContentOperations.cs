/*
 * Contract for changing a named content placeholder on a numbered slide: font size, bringing front
 * or back, and renaming.
 */
namespace UiPath.Presentations
{
    public interface ISlideContentOperations
    {
        void ChangeFontSize(int slideNumber, string contentPlaceholder, int fontSize);
        void BringToFront(int slideNumber, string contentPlaceholder);
        void SendToBack(int slideNumber, string contentPlaceholder);
        void ChangeShapeName(int slideNumber, string contentPlaceholder, string newShapeName);
    }
}
