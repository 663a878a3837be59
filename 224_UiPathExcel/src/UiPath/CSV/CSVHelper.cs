using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CsvHelper;
using UiPath.Excel;
using UiPath.Excel.Properties;

namespace UiPath.CSV
{
    /// <summary>
    /// Static helpers that move DataTables to and from delimited text through CsvHelper; each async
    /// variant only runs the sync one on a thread-pool thread.
    /// </summary>
    public static class CSVHelper
    {
        /// <summary>
        /// Reads the content of a CSV file into a DataTable
        /// </summary>
        /// <param name="filePath">The path of the CSV file to be read</param>
        /// <param name="delimitator">The delimitator that will be used to split the lines of the CSV file</param>
        /// <param name="getHeaders">Sets if the first row of the CSV file contains the headers (true) or not (false)</param>
        /// <param name="encoding">The encoding that should be used when reading the file</param>
        /// <param name="ignoreQuotes">Whether quotes should be ignored</param>
        /// <returns>The data of the CSV file in a DataTable</returns>
        public static DataTable ReadCSV(string filePath, DelimitatorOptions delimitator, bool getHeaders, Encoding encoding, bool ignoreQuotes = false)
        {
            // The table starts with no columns; AddFirstRow fixes the column count from the first
            // record, and later rows may be shorter but never longer.
            var dataTable = new DataTable().WithDefaultName();
            using (var readFile = new StreamReader(filePath, encoding))
            using (var csv = new CsvParser(readFile, CultureInfo.InvariantCulture))
            {
                // The delimiter option is cast straight to char, so each DelimitatorOptions value
                // must carry the delimiter character as its underlying value.
                csv.Configuration.Delimiter = ((char)delimitator).ToString();
                csv.Configuration.Encoding = encoding;
                csv.Configuration.IgnoreQuotes = ignoreQuotes;
                // A null handler keeps malformed quoting from throwing, so such fields are read as
                // they stand.
                csv.Configuration.BadDataFound = null;
                var headers = csv.Read();
                if (headers == null)
                {
                    return dataTable;
                }
                int noColumns = headers.Count();
                // Starts at 1 because the first record has already been read; the loop increments
                // before each read, so the second record reports line 2.
                var lineNo = 1;
                AddFirstRow(getHeaders, dataTable, headers, noColumns);

                while (true)
                {
                    lineNo++;
                    var next = csv.Read();
                    if (next == null)
                    {
                        break;
                    }
                    var count = next.Count();
                    // Longer rows than the first are rejected, with the line in the message and
                    // exception, because the table has no column for the extra fields. Shorter
                    // rows are kept and the missing cells stay DBNull.
                    if (count > noColumns)
                    {
                        throw new CsvParseException(
                            string.Format(UiPath_Excel.CSVFileInvalidFormatMoreColumns, filePath, lineNo),
                            lineNo);
                    }
                    var dataRow = dataTable.NewRow();
                    for (int i = 0; i < count; i++)
                    {
                        dataRow[i] = next.ElementAt(i);
                    }
                    dataTable.Rows.Add(dataRow);
                }
                return dataTable;
            }
        }

        /// <summary>
        /// Asynchronously reads the content of a CSV file into a DataTable
        /// </summary>
        /// <param name="filePath">The path of the CSV file to be read</param>
        /// <param name="delimitator">The delimitator that will be used to split the lines of the CSV file</param>
        /// <param name="getHeaders">Sets if the first row of the CSV file contains the headers (true) or not (false)</param>
        /// <param name="encoding">The encoding that should be used when reading the file</param>
        /// <param name="ignoreQuotes">Whether quotes should be ignored</param>
        /// <returns>The data of the CSV file in a DataTable</returns>
        public static Task<DataTable> ReadCSVAsync(string filePath, DelimitatorOptions delimitator, bool getHeaders, Encoding encoding, bool ignoreQuotes = false)
        {
            // Task.Run gives no cancellation, and exceptions surface only when the task is
            // awaited.
            return Task.Run(() => ReadCSV(filePath, delimitator, getHeaders, encoding, ignoreQuotes));
        }

        /// <summary>
        /// Writes a DataTable to a CSV file
        /// </summary>
        /// <param name="filePath">The path of the CSV file to be written into</param>
        /// <param name="data">The DataTable to be written to the CSV file</param>
        /// <param name="delimitator">The delimitator that will be used to split the fields in each line</param>
        /// <param name="addHeaders">Whether to add the column headers in the CSV file or not</param>
        /// <param name="encoding">The encoding that should be used when writing the file</param>
        public static void WriteCSV(string filePath, DataTable data, DelimitatorOptions delimitator, bool addHeaders, Encoding encoding, bool shouldQuote)
        {
            // false truncates any existing file rather than appending to it.
            using (var writer = new StreamWriter(filePath, false, encoding))
            {
                WriteDataTable(data, delimitator, addHeaders, shouldQuote, writer);
            }
        }

        /// <summary>
        /// Asynchronously writes a DataTable to a CSV file
        /// </summary>
        /// <param name="filePath">The path of the CSV file to be written into</param>
        /// <param name="data">The DataTable to be written to the CSV file</param>
        /// <param name="delimitator">The delimitator that will be used to split the fields in each line</param>
        /// <param name="addHeaders">Whether to add the column headers in the CSV file or not</param>
        /// <param name="encoding">The encoding that should be used when writing the file</param>
        public static Task WriteCSVAsync(string filePath, DataTable data, DelimitatorOptions delimitator, bool addHeaders, Encoding encoding, bool shouldQuote)
        {
            return Task.Run(() => WriteCSV(filePath, data, delimitator, addHeaders, encoding, shouldQuote));
        }

        /// <summary>
        /// Writes the <see cref="DataTable"/> to a string
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="delimitator">The delimitator that will be used to split the fields in each line</param>
        /// <param name="addHeaders">Whether to add the column headers in the CSV file or not</param>
        /// <param name="shouldQuote">Whether the headers and each line should be quoted</param>
        public static string WriteToString(DataTable data, DelimitatorOptions delimitator, bool addHeaders, bool shouldQuote)
        {
            using (var writer = new StringWriter())
            {
                WriteDataTable(data, delimitator, addHeaders, shouldQuote, writer);
                // Read inside the using block because disposing WriteDataTable's CsvWriter flushes
                // into this StringWriter before ToString is called.
                return writer.ToString();
            }
        }

        /// <summary>
        /// Appends a DataTable to a CSV file
        /// </summary>
        /// <param name="filePath">The path of the CSV file to be appended</param>
        /// <param name="data">The DataTable to be appended to the CSV file</param>
        /// <param name="delimitator">The delimitator of the CSV file</param>
        /// <param name="encoding">The encoding of the CSV file</param>
        public static void AppendCSV(string filePath, DataTable data, DelimitatorOptions delimitator, Encoding encoding)
        {
            // Encoding.Default acts as a "not chosen" marker here: the file's own BOM then picks
            // the encoding, so appended text matches what is already in it.
            if (encoding == Encoding.Default)
                encoding = FindEncoding(filePath);
            // Unlike WriteDataTable, no header row is written and every field goes through the
            // writer's default quoting.
            using (var writer = new StreamWriter(filePath, true, encoding))
            using (var csv = new CsvWriter(writer, CultureInfo.CurrentUICulture))
            {
                csv.Configuration.Delimiter = ((char) delimitator).ToString();
                foreach (DataRow row in data.Rows)
                {
                    foreach (DataColumn column in data.Columns)
                    {
                        csv.WriteField(row[column].ToString());
                    }
                    csv.NextRecord();
                }
            }
        }

        /// <summary>
        /// Asynchronously appends a DataTable to a CSV file
        /// </summary>
        /// <param name="filePath">The path of the CSV file to be appended</param>
        /// <param name="data">The DataTable to be appended to the CSV file</param>
        /// <param name="delimitator">The delimitator of the CSV file</param>
        /// <param name="encoding">The encoding of the CSV file</param>
        public static Task AppendCSVAsync(string filePath, DataTable data, DelimitatorOptions delimitator, Encoding encoding)
        {
            return Task.Run(() => AppendCSV(filePath, data, delimitator, encoding));
        }

        /// <summary>
        /// Gets the encoding based on a string value
        /// </summary>
        /// <param name="encodingStr">The encoding string</param>
        /// <returns>The encoding object</returns>
        public static Encoding GetEncodingFromString(string encodingStr)
        {
            // Null, empty or whitespace input gives UTF-8.
            Encoding result = Encoding.UTF8;
            if (!string.IsNullOrWhiteSpace(encodingStr))
            {
                if (IsNoBomUtf8Encoding(encodingStr))
                {
                    result = new UTF8Encoding(false);
                }
                else
                {
                    // The name is trimmed here; an unknown name makes Encoding.GetEncoding throw.
                    result = Encoding.GetEncoding(encodingStr.Trim());
                }
            }
            return result;
        }

        /// <summary>
        /// True only for names like "utf-8-nobom" or "UTF-8 NOBOM" whose prefix
        /// Encoding.GetEncoding resolves to a UTF8Encoding; callers then build a UTF8Encoding
        /// without a preamble.
        /// </summary>
        private static bool IsNoBomUtf8Encoding(string encodingStr)
        {
            encodingStr = encodingStr.Trim();
            var encodingStrLower = encodingStr.ToLower();
            // Needs at least one character before the 6-character suffix; "-nobom" by itself is
            // not accepted.
            if(encodingStr.Length > "-nobom".Length)
            {
                if (encodingStrLower.EndsWith(" nobom") || encodingStrLower.EndsWith("-nobom"))
                {
                    if (encodingStrLower.Contains("utf-8"))
                    {
                        try
                        {
                            // Strips the last 6 characters, e.g. "utf-8-nobom" becomes "utf-8". A
                            // prefix that isn't an encoding name throws, which the empty catch
                            // turns into false.
                            return Encoding.GetEncoding(encodingStr.Substring(0, encodingStr.Length - "-NOBOM".Length)) is UTF8Encoding;
                        }
                        catch { }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A missing file gives Encoding.Default; the StreamWriter in AppendCSV then creates it
        /// with that encoding.
        /// </summary>
        private static Encoding FindEncoding(string fileName)
        {
            if (!File.Exists(fileName))
                return Encoding.Default;
            //read the first 4 bytes of the file.
            var bom = new byte[4];
            using (var file = new FileStream(fileName, FileMode.Open))
            {
                // A file shorter than 4 bytes leaves the unread bytes at zero, so an empty file
                // has all zeros and falls into the UTF-32BE branch of GetEncoding without matching
                // it.
                file.Read(bom, 0, 4);
                file.Close();
            }

            // The array is always length 4, so this check never returns early.
            if (bom == null || bom.Length == 0)
                return Encoding.Default;

            return GetEncoding(bom);
        }

        //If the BOM is 0x00 0x00 0xFE 0xFF, this file is in UTF-32BE encoding.
        //If the BOM is 0xFF 0xFE 0x00 0x00, this file is in UTF-32LE encoding.
        //If the BOM is 0xEF 0xBB 0xBF, this file is in UTF-8 encoding.
        //If the BOM is 0xFF 0xFE, this file is in Unicode encoding.
        //If the BOM is 0xFE 0xFF, this file is in Unicode big endian encoding.
        //If the BOM is 0x2B 0x2F 0x76, this file is in UTF-7 encoding.
        private static Encoding GetEncoding(byte[] byteOrderMark)
        {
            // Only the bytes covered by the checks below are tested; any first byte not listed
            // gives UTF-8.
            Encoding encoding = Encoding.Default;
            switch (byteOrderMark[0])
            {
                case 0xEF: //UTF-8
                    if (byteOrderMark.Length >= 3 && byteOrderMark[1] == 0xBB && byteOrderMark[2] == 0xBF)
                        encoding = Encoding.UTF8;
                    break;
                case 0xFE: //unicode big endian
                    if (byteOrderMark[1] == 0xFF)
                        encoding = Encoding.BigEndianUnicode;
                    break;
                case 0x00: //UTF-32BE
                    // Only byte 2 is tested after a leading 0x00, so a file starting 00 00 FE is
                    // taken as UTF-32BE whatever byte 1 and byte 3 are.
                    if (byteOrderMark.Length >= 3 && byteOrderMark[2] == 0xFE)
                        encoding = new UTF32Encoding(true, true);
                    break;
                case 0xFF: //unicode    
                    if (byteOrderMark[1] == 0xFE)
                    {
                        // FF FE is UTF-16LE unless byte 2 is zero, in which case it is taken as
                        // the UTF-32LE mark FF FE 00 00.
                        if (byteOrderMark.Length < 3)
                        {
                            encoding = Encoding.Unicode;
                        }
                        else if (byteOrderMark[2] != 0)
                        {
                            encoding = Encoding.Unicode;
                        }
                        else
                        {
                            encoding = Encoding.UTF32; // utf-32LE     
                        }
                    }
                    break;
                case 0x2B: //UTF-7
                    // The full 2B 2F 76 mark is required; any other file starting with '+' gives
                    // UTF-8.
                    encoding = (byteOrderMark.Length >= 3 && byteOrderMark[1] == 0x2F && byteOrderMark[2] == 0x76) ? Encoding.UTF7 : Encoding.UTF8;
                    break;
                default:
                    encoding = Encoding.UTF8;
                    break;
            }
            return encoding;
        }

        /// <summary>
        /// With getHeaders the first record names the columns; otherwise unnamed columns are
        /// created and the record is kept as a data row.
        /// </summary>
        private static void AddFirstRow(bool getHeaders, DataTable dataTable, string[] firstRow, int noColumns)
        {
            if (getHeaders)
            {

                foreach (var item in firstRow)
                {
                    // A repeated header name makes DataColumnCollection.Add throw
                    // DuplicateNameException.
                    dataTable.Columns.Add(new DataColumn(item));
                }
            }
            else
            {
                //Add columns to datatable even if no column names
                for (int i = 0; i < noColumns; i++)
                {
                    // Unnamed DataColumns are given default names (Column1, Column2, …) when
                    // added.
                    dataTable.Columns.Add((new DataColumn()));
                }
                DataRow dataRow = dataTable.NewRow();
                for (int i = 0; i < noColumns; i++)
                {
                    dataRow[i] = firstRow.ElementAt(i);
                }
                dataTable.Rows.Add(dataRow);
            }
        }

        /// <summary>
        /// With shouldQuote false, quoting is turned off for every field, so a field holding the
        /// delimiter or a line break is written as it stands.
        /// </summary>
        private static void WriteField(CsvWriter csvWriter, string field, bool shouldQuote)
        {
            if (shouldQuote)
            {
                csvWriter.WriteField(field);
            }
            else
            {
                csvWriter.WriteField(field, false);
            }
        }

        private static void WriteDataTable(DataTable data, DelimitatorOptions delimitator, bool addHeaders, bool shouldQuote, TextWriter writer)
        {
            // CurrentUICulture here but InvariantCulture in ReadCSV, so the culture used to write
            // can differ from the one used to read.
            using (var csv = new CsvWriter(writer, CultureInfo.CurrentUICulture))
            {
                csv.Configuration.Delimiter = ((char)delimitator).ToString();

                if (addHeaders)
                {
                    foreach (DataColumn column in data.Columns)
                    {
                        WriteField(csv, column.ColumnName, shouldQuote);
                    }
                    csv.NextRecord();
                }

                foreach (DataRow row in data.Rows)
                {
                    foreach (DataColumn column in data.Columns)
                    {
                        // DBNull.ToString() is empty, so null cells are written as empty fields.
                        WriteField(csv, row[column].ToString(), shouldQuote);
                    }
                    csv.NextRecord();
                }
            }
        }
    }
}
