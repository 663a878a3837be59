/*
 * Design-time properties for in/out arguments, generic and untyped, that allow expressions, report
 * the InOut direction and never yield a literal value.
 */
using System.Activities.DesignViewModels.Interfaces;
using System.Activities.Validation;

namespace System.Activities.DesignViewModels;

public class DesignInOutArgument<T> : DesignProperty<InOutArgument<T>>
{
    public DesignInOutArgument() { }
    public DesignInOutArgument(Guid id) : base(id) { }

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
            return PropertyDirection.InOut;
        }
    }

    /// <summary>
    /// No literal extraction is attempted: callers always get false and null, whatever expression
    /// the argument holds.
    /// </summary>
    public override bool TryGetLiteralValue(out object? value)
    {
        value = null;
        return false;
    }
}

public class DesignInOutArgument : DesignProperty<InOutArgument>
{
    public DesignInOutArgument() { }
    public DesignInOutArgument(Guid id) : base(id) { }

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
            return PropertyDirection.InOut;
        }
    }

    /// <summary>
    /// Same as the generic version: always false with a null value.
    /// </summary>
    public override bool TryGetLiteralValue(out object? value)
    {
        value = null;
        return false;
    }
}
