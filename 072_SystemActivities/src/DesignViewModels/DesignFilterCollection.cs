/*
 * Conditions live in a BindingList so bindings receive change events. AddNew appends whatever the
 * Adder factory returns, so Adder must be set first.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace System.Activities.DesignViewModels
{
    [ExcludeFromCodeCoverage]
    public sealed class DesignFilterCollection
    {
        public Func<DesignFilterCondition> Adder { get; internal set; }
        public void AddNew()
        {
            Conditions.Add(Adder());
        }
        public BindingList<DesignFilterCondition> Conditions { get; internal set; } = new();
    }

}
