namespace UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.ViewModels
{
    /// <summary>
    /// An entry of the template list: a document type or one of its templates.
    /// </summary>
    internal interface ITemplateItemViewModel
    {
    }
}
