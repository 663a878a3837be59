// Stand-in for the TinyCsvParser library: parser options, the parser and its mapping results.
using System.Collections.Generic;
using System.IO;
using System.Text;
using TinyCsvParser.Mapping;

namespace TinyCsvParser
{
    public class CsvParserOptions
    {
        public CsvParserOptions(bool skipHeader, char fieldsSeparator)
        {
            SkipHeader = skipHeader;
            FieldsSeparator = fieldsSeparator;
        }

        public bool SkipHeader { get; }
        public char FieldsSeparator { get; }
    }

    public class CsvParser<TEntity>
    {
        private readonly CsvParserOptions _options;
        private readonly ICsvMapping<TEntity> _mapping;

        public CsvParser(CsvParserOptions options, ICsvMapping<TEntity> mapping)
        {
            _options = options;
            _mapping = mapping;
        }

        /// <summary>One result per non-empty line, lazily, in file order; the header line is skipped when the options say so.</summary>
        public IEnumerable<CsvMappingResult<TEntity>> ReadFromStream(Stream stream, Encoding encoding)
        {
            using (var reader = new StreamReader(stream, encoding, true, 4096, leaveOpen: true))
            {
                var index = 0;
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (index++ == 0 && _options.SkipHeader)
                        continue;
                    if (line.Length == 0)
                        continue;
                    yield return _mapping.Map(Split(line), index - 1);
                }
            }
        }

        private string[] Split(string line)
        {
            var fields = new List<string>();
            var field = new StringBuilder();
            var quoted = false;
            for (var i = 0; i < line.Length; i++)
            {
                var c = line[i];
                if (quoted)
                {
                    if (c == '"' && i + 1 < line.Length && line[i + 1] == '"') { field.Append('"'); i++; }
                    else if (c == '"') quoted = false;
                    else field.Append(c);
                }
                else if (c == '"') quoted = true;
                else if (c == _options.FieldsSeparator) { fields.Add(field.ToString()); field.Clear(); }
                else field.Append(c);
            }
            fields.Add(field.ToString());
            return fields.ToArray();
        }
    }

    public class CsvMappingResult<TEntity>
    {
        public int RowIndex { get; set; }
        public TEntity Result { get; set; }
    }
}
