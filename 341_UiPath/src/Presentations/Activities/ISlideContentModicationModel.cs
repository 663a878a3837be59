/*
 * Declares a single modification applied to a named shape on an indexed slide of an Open XML
 * document.
 */
namespace UiPath.Presentations.Activities;

public interface ISlideContentModicationModel
{
    void Apply(IPptOpenXmlDocument pptDocument, int slideIndex, string shapeName);
}
