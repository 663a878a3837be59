using System.Diagnostics.CodeAnalysis;

namespace System.Activities.DesignViewModels
{
    /// <summary>
    /// Encapsulates a generic 'message' which could be a 'log' of some information, sending a 'list'
    /// of warnings/errors through it, or a 'notification' to the user.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class WasmMessageEventArgs : EventArgs
    {
        /// <summary>
        /// The main message information
        /// </summary>
        public string? Message { get; set; }

        /// <summary>
        /// Defines a new instance of <see cref="WasmMessageEventArgs"/>
        /// </summary>
        /// <param name="message">The message or log information</param>
        public WasmMessageEventArgs(string? message) => Message = message;
    }
}
