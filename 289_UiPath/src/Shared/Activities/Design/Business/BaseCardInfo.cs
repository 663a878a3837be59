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
    }
}
