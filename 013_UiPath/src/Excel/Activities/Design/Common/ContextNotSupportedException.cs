/*
 * A NotSupportedException carrying a message, with the protected constructor that lets a
 * [Serializable] exception be rebuilt from SerializationInfo.
 */
using System;
using System.Runtime.Serialization;

namespace UiPath.Excel.Activities.Design.Common
{
    [Serializable]
    public class ContextNotSupportedException : NotSupportedException
    {
        public ContextNotSupportedException(string message) : base(message)
        {
        }

        protected ContextNotSupportedException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }
    }
}
