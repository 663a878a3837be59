/*
 * Declares the factory contract for building expressions, out and in-out argument references by
 * name, and for reporting the generic reference type.
 */
using System;
using System.Activities;

namespace UiPath.Shared.Activities.Services
{
    public interface IGetType
    {
        CodeActivity<T> GetExpression<T>(string expressionText);
        OutArgument<T> CreateOutArgumentReference<T>(string name);
        InOutArgument<T> CreateInOutArgumentReference<T>(string name);
        Type GetTypeOfReference();
    }
}
