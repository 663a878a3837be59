using System;
using Namotion.Reflection;
using NJsonSchema;
using NSwag.Generation.Processors.Contexts;

namespace UiPath.Orchestrator.Web.Common.NSwag
{
    public static class OperationProcessorContextExtensions
    {
        /// <summary>
        /// The JSON schema of a type for the document being generated (shared schemas are added to
        /// the document once).
        /// </summary>
        public static JsonSchema GenerateSchema(this OperationProcessorContext context, Type type)
            => context.SchemaGenerator.Generate(type.ToContextualType(), context.SchemaResolver);
    }
}
