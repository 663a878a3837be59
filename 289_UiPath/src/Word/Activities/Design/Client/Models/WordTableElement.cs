/*
 * Holds a DataTable taken from or inserted into a document. The constructor stores the reference
 * as given, including null.
 */
using System.Data;
using UiPath.Word.Activities.Design.Client.Contracts;

namespace UiPath.Word.Activities.Design.Client.Models
{
    internal class WordTableElement : IWordTableElement
    {
        #region Constructors

        public WordTableElement(DataTable table)
        {
            Table = table;
        }

        #endregion

        #region Properties

        public DataTable Table { get; }

        #endregion
    }
}
