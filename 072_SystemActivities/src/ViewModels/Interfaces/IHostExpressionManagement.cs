/*
 * Host hook that tries to parse a design property as a literal, returning the value through an out
 * parameter.
 */
using System.Activities.DesignViewModels;

namespace System.Activities.ViewModels.Interfaces
{
    internal interface IHostExpressionManagement
    {
        bool TryParseLiteral(DesignProperty designProperty, out object output);
    }
}
