/*
 * Pairs a table region marked on a numbered page of a document with a result that gives that
 * region's row and column positions as integer arrays.
 */
namespace UiPath.TorvaVio.ValidationStation.DTO.Format
{
    using UiPath.DocumentProcessing.Contracts;

    internal class MarkedTableArea
    {
        public string DocumentId { get; set; }
        public int PageNumber { get; set; }
        public Box TableArea { get; set; }
    }

    internal class TableResult
    {
        public Box TableArea { get; set; }
        public int[] Rows { get; set; }
        public int[] Columns { get; set; }
    }
}
