using System;
using Microsoft.Z3;

namespace UiPath.TestCaseGenerator.Interfaces
{
    public interface ISmtValueTypeBuilder
    {
        /// <summary>
        /// Turns a value of the solver's model into a value of the given .NET type.
        /// </summary>
        object BuildTypedValue(Expr value, Type type);
    }
}
