/*
 * Exposes the inherited design resources through an internal class with a public constructor.
 */
namespace UiPath.Excel.Activities.Design.Properties {
    
    internal class Resources : UiPath_Excel_Activities_Design {
        
        public Resources() {
        }
    }
}
