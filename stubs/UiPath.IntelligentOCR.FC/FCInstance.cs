// Stand-in for the FlexiCapture engine wrapper: the engine and its licence cannot be had here, so
// loading an engine always fails with the licence refused; nothing else is reachable without one.
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;

namespace UiPath.IntelligentOCR.FC
{
    /// <summary>
    /// Formats a processed document can be exported in.
    /// </summary>
    public enum ExportFormat
    {
        JSON
    }

    /// <summary>
    /// A document processed by the engine.
    /// </summary>
    public class FCDocument
    {
    }

    /// <summary>
    /// One recognized field of a processed document.
    /// </summary>
    public class FCField
    {
    }

    /// <summary>
    /// A loaded engine. Create always refuses the licence, so no instance is ever made.
    /// </summary>
    public sealed class FCInstance
    {
        private FCInstance()
        {
        }

        public static FCInstance Create(bool isSingleThreaded, bool isOutOfProcess, string licenseKey)
        {
            throw new UnauthorizedAccessException("The FlexiCapture engine licence was refused.");
        }

        public FCDocument ProcessDocument(string documentPath, IEnumerable<string> definitionFiles, CancellationToken ct) => throw NoEngine();

        public string ClassifyDocument(string documentPath, IEnumerable<string> definitionFiles, string classifierFile, CancellationToken ct) => throw NoEngine();

        public FCDocument ValidateDocument(FCDocument document, CancellationToken ct) => throw NoEngine();

        public FCField GetField(FCDocument document, string name, string fullName, CancellationToken ct) => throw NoEngine();

        public DataTable GetTable(FCDocument document, string name, CancellationToken ct) => throw NoEngine();

        public void ExportDocument(FCDocument document, ExportFormat format, string path, string name, CancellationToken ct) => throw NoEngine();

        public void Unload()
        {
        }

        private static Exception NoEngine() => new InvalidOperationException("No FlexiCapture engine is loaded.");
    }
}
