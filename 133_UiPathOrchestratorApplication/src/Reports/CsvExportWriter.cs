using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;

namespace UiPath.Orchestrator.Application.Reports
{
    /// <summary>
    /// Writes rows of T as CSV: one column per [Reportable] property in Index order, a header of
    /// the columns' texts, then one line per row. A member given a formatter is written through it;
    /// the others as their text (enums by name). Values holding a comma, quote or line break are
    /// quoted. The stream is left open.
    /// </summary>
    public class CsvExportWriter<T> : IExportWriter<T>
    {
        private static readonly Encoding Utf8 = new UTF8Encoding(false);

        private readonly List<(PropertyInfo Property, ReportableAttribute Attribute)> _columns = typeof(T)
            .GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Select(p => (Property: p, Attribute: p.GetCustomAttribute<ReportableAttribute>()))
            .Where(c => c.Attribute != null)
            .OrderBy(c => c.Attribute.Index)
            .ToList();

        private readonly Dictionary<string, Func<T, string>> _formatters = new();

        private Stream _stream;

        public CsvExportWriter<T> ForMember<TMember>(Expression<Func<T, TMember>> member, Func<T, string> formatter)
        {
            var name = ((MemberExpression)member.Body).Member.Name;
            _formatters[name] = formatter;
            return this;
        }

        public Task InitializeAsync(Stream stream)
        {
            _stream = stream;
            WriteHeader(stream);
            return Task.CompletedTask;
        }

        public Task AppendAsync(IEnumerable<T> rows)
        {
            WriteRows(_stream ?? throw new InvalidOperationException("The writer is not initialized."), rows);
            return Task.CompletedTask;
        }

        public void WriteHeader(Stream stream) => WriteLines(stream, new[] { string.Join(",", _columns.Select(c => Escape(c.Attribute.GetHeader()))) });

        public void WriteRows(Stream stream, IEnumerable<T> rows) => WriteLines(stream, rows.Select(FormatRow));

        private string FormatRow(T row) => string.Join(",", _columns.Select(c => Escape(
            _formatters.TryGetValue(c.Property.Name, out var formatter) ? formatter(row) : Convert.ToString(c.Property.GetValue(row), System.Globalization.CultureInfo.CurrentCulture))));

        private static void WriteLines(Stream stream, IEnumerable<string> lines)
        {
            using var writer = new StreamWriter(stream, Utf8, 4096, leaveOpen: true);
            foreach (var line in lines)
            {
                writer.Write(line);
                writer.Write("\r\n");
            }
        }

        private static string Escape(string value)
        {
            if (value == null)
            {
                return string.Empty;
            }

            return value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) >= 0 ? "\"" + value.Replace("\"", "\"\"") + "\"" : value;
        }
    }
}
