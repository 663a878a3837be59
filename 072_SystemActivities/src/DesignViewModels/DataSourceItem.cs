using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace System.Activities.DesignViewModels
{
    /// <summary>
    /// An item that can be shown in DataCombo.
    /// </summary>
    [DataContract]
    [ExcludeFromCodeCoverage]
    public record DataSourceItem
    {
        /// <summary>
        /// The unique identifier in the data source.
        /// </summary>
        [DataMember]
        public string Id { get; init; }

        /// <summary>
        /// The label displayed by in the editor.
        /// </summary>
        [DataMember]
        public object Label { get; init; }

        /// <summary>
        /// The optional category.
        /// </summary>
        [DataMember]
        public string Category { get; set; }

        /// <summary>
        /// Thu value provided by this data source.
        /// By default this is the same as <see cref="Id"/>.
        /// </summary>
        public object Value { get; init; }

        /// <summary>
        /// The tooltip to be displayed in the editor.
        /// </summary>
        [DataMember]
        public string Tooltip { get; init; }

        /// <summary>
        /// The description to be displayed in the editor.
        /// </summary>
        [DataMember]
        public string Description { get; init; }

        /// <summary>
        /// The name of the icon to be use, eg ABIcon.
        /// </summary>
        [DataMember]
        public string IconName { get; init; }
    }
}
