/*
 * Answers format requests from the validation page. It splits a value into derived parts according
 * to its type, and extracts a table from an area the user marked. The constructor builds its own
 * FormatProvider from the table processing dispatcher and the content store. Both public methods
 * return serialized results, and they trace and rethrow any failure.
 */
using System;
using System.Diagnostics;
using System.Threading;
using UiPath.DocumentUnderstanding.Contracts.Format;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.Data.Contracts;
using UiPath.TorvaVio.ValidationStation.Contracts;
using UiPath.TorvaVio.ValidationStation.DTO.Format;
using UiPath.TorvaVio.ValidationStation.Providers;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.ValidationStation.Host.Local.Modules
{
    internal class FormatModule
    {
        private readonly FormatProvider _formatProvider;

        public FormatModule(ITableProcessingDispatcher tableProcessingDispatcher, IContentProvider store)
        {
            Check.NotNull(tableProcessingDispatcher, nameof(tableProcessingDispatcher));
            Check.NotNull(store, nameof(store));

            _formatProvider = new FormatProvider(tableProcessingDispatcher, store);
        }

        /// <summary>
        /// valueType is matched case-sensitively against four literals. Address and name use only
        /// the text, number adds the language, and date adds both language and format. Any other
        /// value, including null, falls to the default branch; for example, "Date" throws
        /// "Unsupported type".
        /// </summary>
        public string GetDerivedParts(string text, string language, string valueType, string format)
        {
            try
            {
                DerivedValueResult[] derivedResults;
                switch (valueType)
                {
                    case "address":
                        derivedResults = _formatProvider.GetAddressDerivedValues(text);
                        break;
                    case "name":
                        derivedResults = _formatProvider.GetNameDerivedValues(text);
                        break;
                    case "number":
                        derivedResults = _formatProvider.GetNumberDerivedValues(text, language);
                        break;
                    case "date":
                        derivedResults = _formatProvider.GetDateDerivedValues(text, language, format);
                        break;
                    default:
                        throw new Exception("Unsupported type");
                }

                return SerializationUtils.SerializeToString(derivedResults);
            }
            catch (Exception exception)
            {
                Trace.TraceError(exception.ToString());
                throw;
            }
        }

        public string ProcessTable(string model)
        {
            try
            {
                Check.NotEmpty(model, nameof(model));

                // The marked area carries its own DocumentId, which becomes the operation context,
                // so the model string alone decides which document the table is read from.
                var markedTable = SerializationUtils.DeserializeFromString<MarkedTableArea>(model);
                var table = _formatProvider.GetTableExtraction(markedTable, new OperationContext(markedTable.DocumentId, CancellationToken.None)).Result;
                return SerializationUtils.SerializeToString(table);
            }
            catch (Exception exception)
            {
                Trace.TraceError(exception.ToString());
                throw;
            }
        }
    }
}
