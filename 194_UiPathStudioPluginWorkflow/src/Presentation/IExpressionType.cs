/*
 * Exposes an expression Type through a read-only property.
 */
using System;

namespace UiPath.Studio.Plugin.Workflow.Presentation
{
    internal interface IExpressionType
    {
        Type ExpressionType { get; }
    }
}
