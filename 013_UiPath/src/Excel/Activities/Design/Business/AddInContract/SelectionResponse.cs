/*
 * Serializable result of a selection: its status, type, address, sheet, optional name and
 * relative-to-scope flag, plus extension helpers that pick the location text to use.
 */
using System.Runtime.Serialization;

namespace UiPath.Excel.Activities.Design.Business.AddInContract
{
    [DataContract]
    class SelectionResponse
    {
        [DataMember]
        public SelectionStatus Status { get; set; }

        [DataMember]
        public SelectionType Type { get; set; }

        [DataMember]
        public string Address { get; set; }

        [DataMember]
        public string Sheet { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public bool RelativeToScope { get; set; }
    }

    static class SelectionResponseExtensions
    {
        /// <summary>
        /// A non-empty Name wins over Address; for example, Name "Totals" with Address "A1:B2"
        /// gives "Totals", and an empty Name gives "A1:B2".
        /// </summary>
        public static string GetCellLocation(this SelectionResponse selection)
        {
            if (!string.IsNullOrEmpty(selection.Name))
                return selection.Name;

            return selection.Address;
        }

        /// <summary>
        /// Same rule as GetCellLocation; it returns null when both Name and Address are unset.
        /// </summary>
        public static string GetRangeLocation(this SelectionResponse selection)
        {
            if (!string.IsNullOrEmpty(selection.Name))
                return selection.Name;

            return selection.Address;
        }
    }
}
