/*
 * A selection element that carries table content as a DataTable.
 */
using System.Data;

namespace UiPath.Word.Activities.Design.Client.Contracts
{
    public interface IWordTableElement : IWordElement
    {
        DataTable Table { get; }
    }
}
