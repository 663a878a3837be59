/*
 * Serializable request that names a workbook, a mode and a dynamic-sheet flag, and nests a scope
 * that fixes the sheet, address, header option and display name for the indication.
 */
using System;
using System.Runtime.Serialization;

namespace UiPath.Excel.Activities.Design.Business.AddInContract
{
    [DataContract]
    class IndicationRequest
    {
        [DataMember]
        public IndicationMode Mode { get; set; }
        [DataMember]
        public string WorkbookFullName { get; set; }
        [DataMember]
        public IndicationScope IndicationScope { get; set; }

        [DataMember]
        public bool IsDynamicSheet { get; set; }
    }

    /// <summary>
    /// Public, unlike the internal request that embeds it, so code outside this assembly can build
    /// or read a scope.
    /// </summary>
    [DataContract]
    public class IndicationScope
    {
        [DataMember]
        public IndicationScopeType Type { get; set; }

        [DataMember]
        public string Sheet { get; set; }
        [DataMember]
        public string Address { get; set; }
        [DataMember]
        public bool HasHeaders { get; set; }
        [DataMember]
        public bool UseRelativeToScope { get; set; }
        [DataMember]
        public string ScopeDisplayName { get; set; }
    }
}
