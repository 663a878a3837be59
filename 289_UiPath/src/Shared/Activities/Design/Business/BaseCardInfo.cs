namespace UiPath.Shared.Activities.Design.Business
{
    /// <summary>
    /// What the studio shows of a card (an activity marked IsCard in its ActivityInfoAttribute) whose inner
    /// activities get a <typeparamref name="T"/>: the variable name that it suggests for that value.
    /// </summary>
    internal abstract class BaseCardInfo<T>
    {
        /// <summary>The suggested variable name; null for none.</summary>
        public abstract string DefaultVariableName { get; }

        /// <summary>The variable name that the given card hands its inner activities; null for none.</summary>
        public virtual string GetVariableName(System.Activities.Activity card) => null;

        /// <summary>Whether the card hands its value on through its body's delegate argument.</summary>
        protected virtual bool HasArgumentDelegate => false;
    }
}
