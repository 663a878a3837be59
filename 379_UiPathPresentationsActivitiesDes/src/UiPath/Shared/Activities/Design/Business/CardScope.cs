using System.Activities.Presentation.Model;

namespace UiPath.Shared.Activities.Design.Business
{
    /// <summary>
    /// The scope that a card opens for its inner activities: the name of the variable that holds the card's value,
    /// read from the card's model item.
    /// </summary>
    internal abstract class CardScope
    {
        /// <summary>The name that a new card gives its variable.</summary>
        public abstract string DefaultVariableName { get; }

        /// <summary>The variable name of the card behind the model item; throws where it is no such card.</summary>
        public abstract string GetVariableName(ModelItem modelItem);

        /// <summary>Throws an ArgumentException where the model item is not this scope's card.</summary>
        protected abstract void ValidateTypeOrThrow(ModelItem modelItem);
    }
}
