/*
 * Holds one document type's id and its regex field configurations; the list starts empty and is
 * filled in place.
 */
using System.Collections.Generic;

namespace UiPath.IntelligentOCR.Activities.DataExtraction.Regex.Configuration
{
    internal class DocumentTypeExpressionConfiguration
    {
        public string DocumentTypeId { get; set; }

        public List<FieldExpressionConfiguration> FieldConfiguration { get; } = new List<FieldExpressionConfiguration>();
    }
}
