/*
 * Event arguments that carry one string payload, set by the constructor and still writable
 * afterwards.
 */
using System.Diagnostics.CodeAnalysis;

namespace System.Activities.ViewModels.Interfaces
{
    [ExcludeFromCodeCoverage]
    public class AppMessageEventArgs : EventArgs
    {
        public AppMessageEventArgs(string payload)
        {
            Payload = payload;
        }

        public string Payload { get; set; }
    }
}
