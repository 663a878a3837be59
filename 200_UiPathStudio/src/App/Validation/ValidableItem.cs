using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.BaseClasses;

namespace UiPath.Studio.App.Validation
{
    /// <summary>
    /// Base of the items that the studio validates and shows, such as the project tree's nodes:
    /// they tell their views when a value changes.
    /// </summary>
    public abstract class ValidableItem : NotifyPropertyChangedImpl, IValidable
    {
        /// <summary>None unless an item has one: such items are not validated.</summary>
        public virtual IValidator GetValidator() => null;
    }
}
