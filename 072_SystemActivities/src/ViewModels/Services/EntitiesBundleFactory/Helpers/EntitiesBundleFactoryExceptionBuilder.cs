/*
 * Fluent builder that fills a composite-format error message with the failing node and its type
 * names, then wraps it in a FormatException or ArgumentException. Callers create it with the
 * message, chain the optional With setters in any order, and finish with a Build call; each Build
 * formats anew from the current state.
 */
namespace System.Activities.ViewModels.Services.EntitiesBundleFactory.Helpers
{
    internal sealed class EntitiesBundleFactoryExceptionBuilder
    {
        private readonly string _errorMessage;

        private string[] _nodeTypeNames;
        private string _nodeName;
        private string _nodePath;

        public EntitiesBundleFactoryExceptionBuilder(string errorMessage)
        {
            // Whitespace-only text is rejected too, reported as ArgumentNullException.
            if (string.IsNullOrWhiteSpace(errorMessage))
            {
                throw new ArgumentNullException(nameof(errorMessage));
            }

            _errorMessage = errorMessage;
        }

        /// <summary>
        /// Sets the name of the node which caused the exception. (optional)
        /// </summary>
        public EntitiesBundleFactoryExceptionBuilder WithNodeName(string nodeName)
        {
            _nodeName = nodeName;
            return this;
        }

        /// <summary>
        /// Sets the path to the node which caused the exception. (optional)
        /// Has priority relative to <see cref="_nodeName"/>
        /// </summary>
        public EntitiesBundleFactoryExceptionBuilder WithNodePath(string nodePath)
        {
            _nodePath = nodePath;
            return this;
        }

        public EntitiesBundleFactoryExceptionBuilder WithNodeTypes(params string[] nodeTypeNames)
        {
            _nodeTypeNames = nodeTypeNames;
            return this;
        }

        public FormatException BuildFormatException()
        {
            return new(BuildMessage());
        }

        public ArgumentException BuildArgumentException()
        {
            return new(BuildMessage());
        }

        private string BuildMessage()
        {
            // The path wins over the name unless it is null or whitespace; with neither set, {0}
            // formats as empty.
            string nodeName = string.IsNullOrWhiteSpace(_nodePath) ? _nodeName : _nodePath;
            // Types join as "a, b"; when none are set, {1} formats as empty.
            string nodeTypeKeywords = string.Join(", ", _nodeTypeNames ?? Array.Empty<string>());
            return string.Format(_errorMessage, nodeName, nodeTypeKeywords);
        }
    }
}
