namespace UiPath.Semantic.Activities.Exceptions
{
    /// <summary>
    /// Raised when a schema has no content.
    /// </summary>
    internal class EmptySchemaException : SemaException
    {
        public EmptySchemaException(string message)
            : base(message)
        {
        }
    }
}
