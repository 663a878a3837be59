/*
 * Design-time properties for input arguments, generic and untyped, that allow expressions, report
 * the In direction, and try to read a literal value from the argument's expression.
 */
using System.Activities.DesignViewModels.Interfaces;
using System.Activities.Validation;
using System.Activities.ViewModels.Interfaces;
using System.Reflection;

namespace System.Activities.DesignViewModels;

public class DesignInArgument<T> : DesignProperty<InArgument<T>>
{
    public DesignInArgument() { }
    public DesignInArgument(Guid id) : base(id) { }

    public override bool SupportsExpressions
    {
        get
        {
            return true;
        }
    }

    public override PropertyDirection Direction
    {
        get
        {
            return PropertyDirection.In;
        }
    }

    public override bool TryGetLiteralValue(out object? value)
    {
        value = null;
        // First path: for a literal expression, reads its public Value property by reflection, so
        // a literal holding 5 yields 5 and true.
        if (Value is { Expression: { } expression } && expression.IsLiteral() && expression.GetType().GetProperty("Value") is { } propInfo)
        {
            value = propInfo.GetValue(expression);
            return true;
        }
        // Otherwise asks the host's expression management service, when one is registered, to
        // parse a literal; with no service the result is false and value stays null.
        if (HostInterop.Services?.ExpressionManagement is { } svc && svc.TryParseLiteral(this, out value)) { return true; }

        return false;
    }
}

public class DesignInArgument : DesignProperty<InArgument>
{
    public DesignInArgument() { }
    public DesignInArgument(Guid id) : base(id) { }

    public override bool SupportsExpressions
    {
        get
        {
            return true;
        }
    }

    public override PropertyDirection Direction
    {
        get
        {
            return PropertyDirection.In;
        }
    }

    public override bool TryGetLiteralValue(out object? value)
    {
        // Same two-step lookup as the generic version, for an untyped InArgument.
        value = null;
        if (Value is { Expression: { } expression } && expression.IsLiteral() && expression.GetType().GetProperty("Value") is { } propInfo)
        {
            value = propInfo.GetValue(expression);
            return true;
        }
        if (HostInterop.Services?.ExpressionManagement is { } svc && svc.TryParseLiteral(this, out value)) { return true; }

        return false;
    }
}
