/*
 * Declares a single modification that applies itself to one slide's content placeholder in an
 * IPresentation.
 */
namespace UiPath.Presentations.Activities;

public interface IFormatSlideModicationModel
{
    void Apply(IPresentation presentation, int slideNumber, string contentPlaceholder);
}
