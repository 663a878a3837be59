/*
 * Lists the import choices for a template. TemplateToImport requires no original template for
 * CreateNew and one for Overwrite.
 */
namespace UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.Services.ImportExport
{
    enum TemplateImportOperation
    {
        CreateNew,
        Overwrite
    }
}
