
/*
 * Extends the extractor-scoped field mapping change arguments with one boolean, RequestedValue,
 * fixed at construction.
 */
namespace UiPath.IntelligentOCR.Activities.Design.DocumentExtraction.ConfigureExtractors.ViewModels
{
    internal class ToggleAllMappingsChangedArgs : FieldMappingsChangedArgs
    {
        public bool RequestedValue { get; }

        public ToggleAllMappingsChangedArgs(string extractorId, bool requestedValue) : base(extractorId)
        {
            this.RequestedValue = requestedValue;
        }
    }
}
