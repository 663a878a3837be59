/*
 * Continuation returned after one operator's value kind is set. AndOperator starts configuring
 * another operator on the same OperatorSettings, and Build ends the chain by returning the parent
 * builder.
 */
using System.Diagnostics.CodeAnalysis;

namespace System.Activities.DesignViewModels
{
    [ExcludeFromCodeCoverage]
    public class CustomOperatorBuilder<T, U>
    {
        private readonly U _parent;
        private readonly OperatorSettings _opSettings;

        internal CustomOperatorBuilder(U parent, OperatorSettings opSettings)
        {
            _parent = parent;
            _opSettings = opSettings;
        }

        public U Build()
        {
            return _parent;
        }

        public CustomOperatorValueBuilder<T, U> AndOperator(T op)
        {
            return new CustomOperatorValueBuilder<T, U>(_parent, op, _opSettings);
        }
    }
}
