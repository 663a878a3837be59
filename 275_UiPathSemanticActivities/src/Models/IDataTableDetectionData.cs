/*
 * Detection data whose result is carried as a System.Data DataTable.
 */
using System.Data;

namespace UiPath.Semantic.Activities.Models
{
    internal interface IDataTableDetectionData : IDetectionData
    {
        DataTable DataTable { get; }
    }
}
