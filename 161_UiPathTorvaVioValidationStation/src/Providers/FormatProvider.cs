/*
 * Derives sub-field values (address, name, number and date parts) from a field's text through
 * parser functions, and runs table detection on a user-marked area of the stored document. The
 * four derived-value methods share one helper: a null input gives null, and an ArgumentException
 * from a parser gives an empty array. Table extraction loads the original stream and the document
 * model from the content store before calling the dispatcher.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using UiPath.DocumentUnderstanding.Contracts.Format;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.Data.Contracts;
using UiPath.TorvaVio.ValidationStation.Contracts;
using UiPath.TorvaVio.ValidationStation.DTO.Format;
using UiPath.TorvaVio.ValidationStation.ValueParsing;
using UiPath.TorvaVio.ValidationStation.ValueParsing.AddressParser;
using UiPath.TorvaVio.ValidationStation.ValueParsing.NumberParser;
namespace UiPath.TorvaVio.ValidationStation.Providers;

internal class FormatProvider : IFormatProvider
{
	private readonly ITableProcessingDispatcher _tableProcessingDispatcher;

	private readonly IContentProvider _store;

	public FormatProvider(ITableProcessingDispatcher tableProcessingDispatcher, IContentProvider store)
	{
		if (tableProcessingDispatcher == null)
		{
			throw new ArgumentNullException("tableProcessingDispatcher");
		}
		if (store == null)
		{
			throw new ArgumentNullException("store");
		}
		_tableProcessingDispatcher = tableProcessingDispatcher;
		_store = store;
	}

	public DerivedValueResult[] GetAddressDerivedValues(string address)
	{
		try
		{
			return GetDerivedValues(address, AddressFieldsParser.Parse);
		}
		catch (ArgumentException)
		{
			return Array.Empty<DerivedValueResult>();
		}
	}

	public DerivedValueResult[] GetNameDerivedValues(string name)
	{
		try
		{
			return GetDerivedValues(name, NameFieldsParser.Parse);
		}
		catch (ArgumentException)
		{
			return Array.Empty<DerivedValueResult>();
		}
	}

	public DerivedValueResult[] GetNumberDerivedValues(string number, string language)
	{
		try
		{
			// The lambda captures language so the shared helper can take a one-argument parser;
			// the date method below does the same with language and format.
			return GetDerivedValues(number, (string s) => NumberFieldsParser.ParseDerivedFields(s, language));
		}
		catch (ArgumentException)
		{
			return Array.Empty<DerivedValueResult>();
		}
	}

	public DerivedValueResult[] GetDateDerivedValues(string date, string language, string format)
	{
		try
		{
			return GetDerivedValues(date, (string s) => DateFieldsParser.Parse(s, language, format));
		}
		catch (ArgumentException)
		{
			return Array.Empty<DerivedValueResult>();
		}
	}

	public async Task<TableResult> GetTableExtraction(MarkedTableArea markedTableArea, OperationContext context)
	{
		var stream = await _store.GetOriginal(context).ConfigureAwait(false);
		var documentModel = await _store.GetDom(context).ConfigureAwait(false);
		// If either the original file or the DOM is missing, the dispatcher is never called and
		// the caller gets null.
		if (stream == null || documentModel == null)
		{
			return null;
		}
		var tableArea = markedTableArea.TableArea;
		var pageNumber = markedTableArea.PageNumber;
		// Only the single marked area is passed in. Only the first processing result is mapped, so
		// an empty result sequence yields null.
		var markedArea = System.Collections.Immutable.ImmutableArray.Create(tableArea);
		return _tableProcessingDispatcher.Process(stream, documentModel, pageNumber, markedArea, context).Select((UiPath.TorvaVio.Data.Tables.TableProcessingResult r) => MapResult(r, tableArea)).FirstOrDefault();
	}

	private static DerivedValueResult[] GetDerivedValues(string toParse, Func<string, System.Collections.Immutable.ImmutableArray<DerivedValue>> valueParser)
	{
		if (toParse == null)
		{
			return null;
		}
		// Each parsed DerivedValue becomes one result, with its Name used as FieldId.
		return (from v in valueParser(toParse)
			select new DerivedValueResult
			{
				FieldId = v.Name,
				Value = v.Value
			}).ToArray();
	}

	private static TableResult MapResult(UiPath.TorvaVio.Data.Tables.TableProcessingResult tableProcessingResult, UiPath.DocumentProcessing.Contracts.Box initialTableArea)
	{
		// Column and row positions are made relative to the marked area's left and top edges, and
		// the int cast truncates. For example, a column at 250.7 with Left 100 becomes 150.
		// TableArea is copied unchanged.
		return new TableResult
		{
			Columns = (from c in tableProcessingResult.Columns
				select (int)(c - (float)initialTableArea.Left)).ToArray(),
			Rows = (from r in tableProcessingResult.Rows
				select (int)(r - (float)initialTableArea.Top)).ToArray(),
			TableArea = tableProcessingResult.TableArea
		};
	}
}
