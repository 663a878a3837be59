/*
 * Declares an internal Resources class deriving from TemplateManager, adding no members.
 */
namespace UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.Properties {
    
    
    internal class Resources : TemplateManager {
    }
}
