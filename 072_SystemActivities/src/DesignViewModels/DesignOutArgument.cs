/*
 * Design-time property models for output arguments, one typed by T and one untyped. Both accept
 * expressions, report the Out direction and never yield a literal value, so their content is
 * handled as an expression.
 */
using System.Activities.Presentation.Model;

namespace System.Activities.DesignViewModels
{
    public class DesignOutArgument<T> : DesignProperty<OutArgument<T>>
    { 
        public DesignOutArgument()
        {
        }
        public DesignOutArgument(Guid id) : base(id)
        {
        }

        public override bool SupportsExpressions => true;
        public override PropertyDirection Direction => PropertyDirection.Out;

        /// <summary>
        /// Always returns false with a default value, so no literal is ever read from this
        /// property.
        /// </summary>
        public override bool TryGetLiteralValue(out object value)
        {
            value = default;
            return false;
        }
    }


    public class DesignOutArgument : DesignProperty<OutArgument>
    {
        public DesignOutArgument()
        {
        }
        public DesignOutArgument(Guid id) : base(id)
        {
        }

        public override bool SupportsExpressions => true;
        public override PropertyDirection Direction => PropertyDirection.Out;

        public override bool TryGetLiteralValue(out object value)
        {
            value = default;
            return false;
        }
    }

}
