namespace UiPath.LanguageModel.Workflow.Models
{
    public static class ModelConstants
    {
        /// <summary>
        /// Default value given for the Thought property of an activity, when no juristification is specified.
        /// </summary>
        public const string EmptyThought = "Empty Thought";

        /// <summary>
        /// Default value given for the Reference property of an activity, when no juristification is specified.
        /// </summary>
        public const string EmptyReference = "Empty";
    }
}
