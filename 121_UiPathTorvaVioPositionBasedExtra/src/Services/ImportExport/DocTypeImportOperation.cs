/*
 * Lists the choices for an imported document type: create a new one or reuse an existing one.
 */
namespace UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.Services.ImportExport
{
    enum DocTypeImportOperation
    {
        CreateNew,
        ReuseExisting
    }
}
