/*
 * Extracts named fields from plain text, a file or a UI element through the GPT service. Non-text
 * input first needs one GetSchemaAsync call to turn the file or element into a schema with
 * detection data. The second GetSchemaAsync call matches that schema against the requested field
 * names. When nothing comes back, the result still lists every requested name with an empty value.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Exceptions;

namespace UiPath.Semantic.Activities.Services
{
    internal class SemanticActivityActionService : ISemanticActivityActionService
    {
        private readonly IGPTService _gptService;

        public SemanticActivityActionService(IGPTService gptService)
        {
            _gptService = gptService;
        }

        public async Task<UIExtractedData> ExtractUnstructuredDataAsync(IExtractUnstructuredDataData data, CancellationToken token)
        {
            IndicateElementData indicateElementData = null;
            Schema schema;
            // Text input builds its GPT schema locally from the text, with no service call.
            if (data.InputType == Enums.ExtractUnstructuredDataInputType.Text)
            {
                schema = new Schema(Enums.DetectionType.GPT, null, null, null)
                {
                    DetectionData = new GPTDetectionData
                    {
                        Document = new DocumentText(data.Text, null)
                    }
                };
            }
            else
            {
                // Only one of FilePath and Node is set, depending on the input type.
                indicateElementData = new IndicateElementData
                {
                    FilePath = (data.InputType == Enums.ExtractUnstructuredDataInputType.File) ? data.FilePath : null,
                    Node = (data.InputType == Enums.ExtractUnstructuredDataInputType.UIElement) ? data.Node : null
                };

                schema = await _gptService.GetSchemaAsync(indicateElementData, token);
                token.ThrowIfCancellationRequested();
                // A missing schema or missing detection data raises UiAutomationException, with
                // the input type formatted into the message.
                if ((schema?.DetectionData) == null)
                {
                    throw new UiAutomationException(string.Format(UIAutomationNext.Properties.UiPath_UIAutomationNext.ExceptionNoTextExtracted, data.InputType));
                }
            }

            var providedSchema = data.Schema;
            // Field names come from data.Schema. If that is null or empty, they come from the
            // first line of the CSV string, with each entry trimmed.
            if (providedSchema.IsNullOrEmpty())
            {
                providedSchema = CsvData.ReadFromString(data.SchemaAsCsvString)?.Lines.FirstOrDefault()?.Select(e => e?.Trim()).ToArray();
            }

            schema = await _gptService.GetSchemaAsync(schema, providedSchema, token);
            token.ThrowIfCancellationRequested();
            if (data.DelayAfter > 0)
            {
                // DelayAfter is in milliseconds and blocks the current thread after the second
                // service call.
                Thread.Sleep(data.DelayAfter);
            }

            var schemaElements = schema?.GetElements()?.ToArray();
            if (schemaElements.IsNullOrEmpty())
            {
                // For example, names ["Name","Total"] give {Name:"", Total:""}, and null names
                // give an empty dictionary. ToDictionary throws on duplicate or null names.
                return new UIExtractedData((providedSchema ?? Array.Empty<string>()).ToDictionary(s => s, _ => string.Empty));
            }

            return new UIExtractedData(schema);
        }
    }
}
