namespace UiPath.Semantic.Activities.Exceptions
{
    /// <summary>
    /// Raised when a schema has no content.
    /// </summary>
    internal class EmptySchemaException : SemaException
    {
        public EmptySchemaException(string message, bool isSource = false)
            : base(message)
        {
            IsSource = isSource;
        }

        /// <summary>Whether the empty schema is the copied source (else the destination).</summary>
        public bool IsSource { get; }
    }
}
