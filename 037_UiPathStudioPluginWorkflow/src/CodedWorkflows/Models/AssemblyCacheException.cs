/*
 * Exception whose public constructors start from the localized AssemblyCacheNotGenerated message.
 * The string overload appends ": " and the given detail, and the protected constructor serves
 * serialization.
 */
using System.Runtime.Serialization;

using UiPath.Studio.Plugin.Workflow.Shared.LocalizationResources;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Models
{
    [Serializable]
    public class AssemblyCacheException : Exception
    {
        public AssemblyCacheException() : base(ExceptionMessages.AssemblyCacheNotGenerated)
        {
        }

        protected AssemblyCacheException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public AssemblyCacheException(string message) : base(ExceptionMessages.AssemblyCacheNotGenerated + ": " + message)
        {
        }
    }
}
