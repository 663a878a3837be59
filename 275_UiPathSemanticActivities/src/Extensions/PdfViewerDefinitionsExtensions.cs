/*
 * Finds the PDF viewer definitions for a process name, matched case-insensitively, with null
 * definitions or a null list giving no matches; a process needs its PDF file path inferred when
 * any matching definition asks for it.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using UiPath.Semantic.Activities.Models;

#nullable enable

namespace UiPath.Semantic.Activities.Extensions
{
    internal static class PdfViewerDefinitionsExtensions
    {
        public static IEnumerable<PdfViewerDefinition> GetByApp(this PdfViewerDefinitions? definitions, string processName)
            => definitions?.Definitions?.Where(v => v.App.Equals(processName, StringComparison.OrdinalIgnoreCase)) ?? Enumerable.Empty<PdfViewerDefinition>();

        public static bool ShouldInferPdfFilePath(this PdfViewerDefinitions definitions, string processName)
            => definitions.GetByApp(processName).Any(v => v.InferPdfFilePath);
    }
}
