/*
 * Exception with an empty message that carries the DOM framework type and reports it as telemetry
 * custom data in the form "FrameworkType: value".
 */
using UiPath.Semantic.Activities.Models;

namespace UiPath.Semantic.Activities.Exceptions
{
    internal class FrameworkExecutionException : SemaException, IExceptionTelemetryCustomData
    {
        public FrameworkExecutionException(DOMFrameworkType frameworkType)
            : base(string.Empty)
        {
            this.FrameworkType = frameworkType;
        }

        public DOMFrameworkType FrameworkType { get; }

        public string GetCustomData()
        {
            return $"{nameof(this.FrameworkType)}: {this.FrameworkType}";
        }
    }
}
