using System.Diagnostics.CodeAnalysis;

namespace System.Activities.ViewModels.Interfaces
{
    [ExcludeFromCodeCoverage]
    public record UpdateBusyOptions
    {
        /// <summary>
        /// A custom message that's visible on the UI.
        /// </summary>
        public string? Message { get; init; }

        /// <summary>
        /// the array of properies that should be observed.
        /// if any busy property has IsBusy == true, the IsBusyIndication flag of the main DesignPropertiesWindowModel is set to true.
        /// </summary>
        public string[]? BusyProperties { get; init; }
    }

    /// <summary>
    /// Adds the indication kind, so a scope is started with full options while later updates carry
    /// only the message and observed properties.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public record BusyOptions : UpdateBusyOptions
    {
        /// <summary>
        /// The kind of busy indication.
        /// </summary>
        public BusyKind Kind { get; init; }
    }
}
