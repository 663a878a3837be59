/*
 * Defines exceptions that carry a numeric code in ExType alongside the message. A receiver can
 * therefore tell failures apart by number as well as by type. Each subclass fixes its own code and
 * passes the name it failed on as the message.
 */
using System;

namespace Injection.Shared
{
    public class InjectWithControlException : Exception
    {
        /// <summary>
        /// The subclasses below use codes 1 to 6, one per class. The base constructor accepts any
        /// integer and does not check it.
        /// </summary>
        public int ExType { get; private set; }
        public InjectWithControlException(int exType, string message = "") : base(message) { ExType = exType; }
    }

    public class InvalidControlException : InjectWithControlException
    {
        /// <summary>
        /// The only subclass that leaves the message empty.
        /// </summary>
        public InvalidControlException() : base(1) { }
    }
    public class CannotFindAssemblyException : InjectWithControlException
    {
        public CannotFindAssemblyException(string assemblyPath) : base(2, assemblyPath) { }
    }
    public class CannotFindTypeException : InjectWithControlException
    {
        public CannotFindTypeException(string typeName) : base(3, typeName) { }
    }
    public class CannotFindMethodException : InjectWithControlException
    {
        public CannotFindMethodException(string methodName) : base(4, methodName) { }
    }
    public class InvalidFirstArgumentException : InjectWithControlException
    {
        public InvalidFirstArgumentException(string requiredTypeName) : base(5, requiredTypeName) { }
    }
    public class FunctionSignatureUnmatchException : InjectWithControlException
    {
        public FunctionSignatureUnmatchException(string signatureString) : base(6, signatureString) { }
    }
}
