namespace UiPath.Excel.Properties {
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal class Resources : UiPath_Excel {
        
        /// <summary>
        /// Parameterless constructor that only runs the base class constructor.
        /// </summary>
        public Resources() {
        }
    }
}
