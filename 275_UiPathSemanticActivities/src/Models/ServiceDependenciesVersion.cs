/*
 * Holds the version strings for the schema-matching and value-matching services; the shared Any
 * instance sets both to the literal "any".
 */
using System.Diagnostics.CodeAnalysis;

namespace UiPath.Semantic.Activities.Models
{
    internal class ServiceDependenciesVersion
    {
        public string SchemaMatching { get; set; }
        
        public string ValueMatching { get; set; }
        
        public static readonly ServiceDependenciesVersion Any = new()
        {
            SchemaMatching = "any",
            ValueMatching = "any",
        };
    }
}
