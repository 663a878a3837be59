/*
 * Carries one built table: its token section, the area it covers, and its column and row counts,
 * held in read-only fields set once by the constructor.
 */
using UiPath.DocumentProcessing.Contracts;
using UiPath.TorvaVio.Digitization.Tokenization.Data;

namespace UiPath.TorvaVio.Digitization.Tokenization.DOM.Builders
{
	struct ProcessedTable
	{
		public readonly TokenSection TableSection;
		public readonly Box TableArea;
		public readonly int NumberOfColumns;
		public readonly int NumberOfRows;

		public ProcessedTable(TokenSection tokenizedSection, Box tableArea, int numberOfColumns, int numberOfRows)
		{
			TableSection = tokenizedSection;
			TableArea = tableArea;
			NumberOfColumns = numberOfColumns;
			NumberOfRows = numberOfRows;
		}
	}
}
