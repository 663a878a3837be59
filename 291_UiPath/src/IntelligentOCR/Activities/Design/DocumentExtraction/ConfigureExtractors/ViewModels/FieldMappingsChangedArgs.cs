/*
 * Event arguments carrying one extractor id, which must be non-empty when constructed and cannot
 * be changed afterwards.
 */
using System;
using UiPath.TorvaVio.Utils;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentExtraction.ConfigureExtractors.ViewModels
{
    internal class FieldMappingsChangedArgs : EventArgs
    {
        public FieldMappingsChangedArgs(string extractorId)
        {
            Check.NotEmpty(extractorId, nameof(extractorId));
            ExtractorId = extractorId;
        }

        public string ExtractorId { get; }
    }
}
