namespace UiPath.Semantic.Activities.Exceptions
{
    /// <summary>
    /// Raised when a schema can't be detected again (its application is gone), for the source or the destination.
    /// </summary>
    internal class ReloadSchemaException : SemaException
    {
        public ReloadSchemaException(bool isSource, string message)
            : base(message)
        {
            IsSource = isSource;
        }

        public bool IsSource { get; }
    }
}
