using System.Collections.Generic;
using System.IO;

namespace UiPath.Orchestrator.Application.Reports
{
    /// <summary>
    /// Writes the rows of a report in its file format (e.g. CSV); an export calls WriteHeader once,
    /// then WriteRows for each batch in order.
    /// </summary>
    public interface IExportWriter<T>
    {
        void WriteHeader(Stream stream);

        void WriteRows(Stream stream, IEnumerable<T> rows);
    }
}
