using System.Activities.Presentation.Model;

namespace UiPath.Shared.Activities.Design.Business
{
    /// <summary>
    /// The scope that a for-each activity opens for its inner activities: the name of the variable that holds the
    /// current item, read from the activity's model item.
    /// </summary>
    internal abstract class ForEachScope
    {
        /// <summary>The name that a new for-each activity gives its item variable.</summary>
        public abstract string DefaultVariableName { get; }

        /// <summary>The item variable's name of the activity behind the model item; throws where it is no such activity.</summary>
        public abstract string GetVariableName(ModelItem modelItem);

        /// <summary>Throws an ArgumentException where the model item is not this scope's activity.</summary>
        protected abstract void ValidateTypeOrThrow(ModelItem modelItem);
    }
}
