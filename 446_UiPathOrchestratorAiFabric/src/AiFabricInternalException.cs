/*
 * Defines the exception thrown for AiFabric failures such as an unauthorized response, with the
 * three standard exception constructors and serialization marking.
 */
using System;

namespace UiPath.Orchestrator.AiFabric
{
    [Serializable]
    public class AiFabricInternalException : Exception
    {
        public AiFabricInternalException()
        {
        }

        public AiFabricInternalException(string message) : base(message)
        {
        }

        public AiFabricInternalException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
