/*
 * Holds an OCR engine's name, which the add-template window uses to look up that engine.
 */
namespace UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.ViewModels
{
    internal class EngineViewModel
    {
        public string EngineName { get; private set; }
        public EngineViewModel(string name)
        {
            EngineName = name;
        }

    }
}
