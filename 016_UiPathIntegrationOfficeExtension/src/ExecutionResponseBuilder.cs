/*
 * Fluent builder for ExecutionResponse. Each call mutates one shared instance and returns the
 * builder, and Build hands out that same instance, so builder calls made after Build still change
 * the response already returned.
 */
namespace UiPath.Integration.OfficeExtensions
{
    internal class ExecutionResponseBuilder
    {
        private readonly ExecutionResponse _instance;

        public ExecutionResponseBuilder()
        {
            _instance = new ExecutionResponse();
        }

        public ExecutionResponseBuilder WithText(string text)
        {
            _instance.Text = text;
            return this;
        }

        /// <summary>
        /// AsInfo and AsError both write Icon, so whichever is called last wins.
        /// </summary>
        public ExecutionResponseBuilder AsInfo()
        {
            _instance.Icon = "Information";
            return this;
        }

        public ExecutionResponseBuilder AsError()
        {
            _instance.Icon = "Error";
            return this;
        }

        public ExecutionResponseBuilder WithTag(string tag)
        {
            _instance.Tag = tag;
            return this;
        }

        public ExecutionResponse Build()
        {
            return _instance;
        }
    }
}
