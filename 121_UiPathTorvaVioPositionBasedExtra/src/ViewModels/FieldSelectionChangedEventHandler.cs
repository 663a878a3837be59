/*
 * Callback with no parameters, so handlers learn only that the field selection changed.
 */
namespace UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.ViewModels
{
    delegate void FieldSelectionChangedEventHandler();
}
