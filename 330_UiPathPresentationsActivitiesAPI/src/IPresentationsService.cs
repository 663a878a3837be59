/*
 * Declares how coded workflows open a presentation: as a document handle for a path, or as a
 * presentation from options, a path, or a path with save and create flags.
 */
using UiPath.CodedWorkflows;
using UiPath.Presentations;
using UiPath.Presentations.Activities.API.Models;

namespace UiPath.Presentations.Activities.API
{
    public interface IPresentationsService
    {
        IPresentationDocumentHandle UsePresentationDocument(string path);
        IPresentation UsePowerPointPresentation(UseOptions options);
        IPresentation UsePowerPointPresentation(string path);
        IPresentation UsePowerPointPresentation(string path, bool saveChanges, bool createIfNotExist);
    }
}
