using System;
using System.Runtime.Serialization;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    /// <summary>
    /// Stands in for an exception that can't cross to the other domain: it carries the original's
    /// type name, message and stack trace, and serializes.
    /// </summary>
    [Serializable]
    public class ExceptionPlaceholder : Exception
    {
        private readonly string _stackTrace;

        public ExceptionPlaceholder(Exception original)
            : base($"{original.GetType().FullName}: {original.Message}")
        {
            OriginalTypeName = original.GetType().FullName;
            _stackTrace = original.StackTrace;
        }

        protected ExceptionPlaceholder(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            OriginalTypeName = info.GetString(nameof(OriginalTypeName));
            _stackTrace = info.GetString(nameof(StackTrace));
        }

        public string OriginalTypeName { get; }

        public override string StackTrace => _stackTrace;

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue(nameof(OriginalTypeName), OriginalTypeName);
            info.AddValue(nameof(StackTrace), _stackTrace);
        }
    }
}
