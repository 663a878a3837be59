/*
 * Callback that receives a document type id, a bool flag and that document type's synonyms.
 */
namespace UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.ViewModels
{
    delegate void SynonymsChangedEventHandler(string documentTypeId, bool value, string[] synonyms);
}
