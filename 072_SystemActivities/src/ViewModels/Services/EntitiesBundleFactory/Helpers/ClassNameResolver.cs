/*
 * Resolves class names for generated entities, using "_Type" as the keyword suffix. A class whose
 * escaped name equals one of its own properties' resolved identifiers gets "_Class" appended, so
 * property identifiers must be assigned before class names.
 */
using System.Activities.ViewModels.Services.EntitiesBundleFactory.CandidateTree;

namespace System.Activities.ViewModels.Services.EntitiesBundleFactory.Helpers
{
    internal class ClassNameResolver : IdentifierResolver
    {
        private const string ClassSuffix = "_Class";

        public ClassNameResolver() : base("_Type")
        {
        }

        protected override string EscapeIdentifier(NamedCandidateNode candidate)
        {
            string identifier = base.EscapeIdentifier(candidate);

            // if a property has the same name as the class, append '_Class' to its name to avoid syntax issues
            if (candidate is CandidateObject { Properties: { } properties } &&
                properties.Any(p => p.ValidIdentifier == identifier))
            {
                return identifier + ClassSuffix;
            }

            return identifier;
        }

        protected override bool ValidateIdentifier(NamedCandidateNode candidate)
        {
            // Non-object candidates never pre-register, so their names are claimed only through
            // escaping.
            return base.ValidateIdentifier(candidate) && candidate is CandidateObject { Properties: { } properties } &&
                   !properties.Any(p => p.ValidIdentifier == candidate.Name);
        }
    }
}
