/*
 * Enums for the add-in contract: indication modes, scope types, operation and selection statuses,
 * and selection types.
 */
using System.Runtime.Serialization;

namespace UiPath.Excel.Activities.Design.Business.AddInContract
{
    enum IndicationMode
    {
        Cell,
        Range,
        PivotTable,
        Column,
        Chart,
    }

    /// <summary>
    /// DataContract plus EnumMember on every member lets the data contract serializer carry these
    /// scope values by name.
    /// </summary>
    [DataContract]
    public enum IndicationScopeType
    {
        [EnumMember]
        Range,
        [EnumMember]
        Sheet,
        [EnumMember]
        Table,
        [EnumMember]
        PivotTable
    }

    public enum OperationStatus
    {
        Success,
        VersionNotSupported,
        WrongSession,
        InvalidRequest,
        InternalError
    }

    public enum SelectionStatus
    {
        Ready,
        NotReady,
        Cancel
    }

    public enum SelectionType
    {
        /// <summary>
        /// Invalid comes first, so it is the zero default value.
        /// </summary>
        Invalid,
        Cell,
        Range,
        Table,
        PivotTable,
        Column,
        Chart
    }
}
