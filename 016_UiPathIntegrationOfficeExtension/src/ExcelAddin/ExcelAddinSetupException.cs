/*
 * Setup failure that carries a Tag next to its message; the executor returns the message and Tag
 * as its error text and tag. Tag is set only through its property, since no constructor takes it.
 */
using System;
using System.Runtime.Serialization;

namespace UiPath.Integration.OfficeExtensions.ExcelAddin
{
    [Serializable]
    public class ExcelAddinSetupException : Exception
    {
        public string Tag { get; set; }

        public ExcelAddinSetupException()
        {
        }

        public ExcelAddinSetupException(string message) : base(message)
        {
        }

        public ExcelAddinSetupException(string message, Exception inner) : base(message, inner)
        {
        }

        protected ExcelAddinSetupException(
            SerializationInfo info,
            StreamingContext context) : base(info, context)
        {
        }
    }
}
