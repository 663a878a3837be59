/*
 * Assigns unique, syntactically valid C# identifiers to named candidate nodes using Roslyn's
 * SyntaxFacts. Callers first call RegisterIdentifierIfValid on each node so names already valid
 * claim their own spelling, then EnsureCandidateHasValidIdentifier, which reuses the identifier
 * recorded for the node or escapes its name and adds a numeric suffix on a clash. The maps below
 * persist across calls, so names are unique only among nodes passed to the same instance.
 */
using System.Activities.ViewModels.Services.EntitiesBundleFactory.CandidateTree;
using Microsoft.CodeAnalysis.CSharp;
using System.Activities.ViewModels.Resources;
using System.Text;

namespace System.Activities.ViewModels.Services.EntitiesBundleFactory.Helpers
{
    internal class IdentifierResolver
    {
        private const char At = '@';
        private const char Hash = '#';
        private const char Percent = '%';

        private const string Underscore = "_";
        private const string AtEscaped = "At";
        private const string HashEscaped = "Hash";
        private const string PercentEscaped = "Percent";
        private const string UnknownPropertyName = "UnknownProperty";

        private const int MaxEscapeCount = 30;

        /// <summary>
        /// Node hash code to assigned identifier; a node whose hash code matches an earlier one
        /// gets the same identifier back.
        /// </summary>
        private readonly Dictionary<int, string> _typeMappingToIdentifier = new();
        /// <summary>
        /// Base identifier to the last numeric suffix taken, so the next clash resumes the search
        /// there.
        /// </summary>
        private readonly Dictionary<string, int> _identifierMappingToIndex = new();
        /// <summary>
        /// Every identifier handed out, whether registered or escaped.
        /// </summary>
        private readonly HashSet<string> _usedIdentifiers = new();
        private readonly string _keywordCollisionSuffix;

        public IdentifierResolver() : this("_Property")
        {
        }

        protected IdentifierResolver(string keywordCollisionSuffix)
        {
            _keywordCollisionSuffix = keywordCollisionSuffix;
        }

        public void EnsureCandidateHasValidIdentifier(NamedCandidateNode candidate)
        {
            int objectHash = candidate.GetHashCode();
            if (_typeMappingToIdentifier.TryGetValue(objectHash, out string existingIdentifier))
            {
                candidate.ValidIdentifier = existingIdentifier;
                return;
            }

            string escapedIdentifier = EscapeIdentifier(candidate);
            candidate.ValidIdentifier = EnsureIdentifierIsUnique(escapedIdentifier, objectHash);
        }

        protected virtual string EscapeIdentifier(NamedCandidateNode candidate)
        {
            string identifier = candidate.Name;
            // Invalid names are rewritten; valid reserved keywords get the suffix, e.g. "class"
            // becomes "class_Property" with the default suffix.
            if (!SyntaxFacts.IsValidIdentifier(identifier))
            {
                identifier = EscapeInvalidIdentifierChars(identifier);
            }
            else if (SyntaxFacts.IsKeywordKind(SyntaxFacts.GetKeywordKind(identifier)))
            {
                identifier += _keywordCollisionSuffix;
            }

            return identifier;
        }

        public void RegisterIdentifierIfValid(NamedCandidateNode candidate)
        {
            int objectHash = candidate.GetHashCode();
            // A node already mapped keeps its identifier and does not claim a second one.
            if (_typeMappingToIdentifier.ContainsKey(objectHash))
            {
                return;
            }

            if (!ValidateIdentifier(candidate))
            {
                return;
            }

            // Records the name under the node's hash, or a suffixed variant if taken, without
            // setting ValidIdentifier; the later Ensure call picks it up from the map.
            EnsureIdentifierIsUnique(candidate.Name, objectHash);
        }

        protected virtual bool ValidateIdentifier(NamedCandidateNode candidate)
        {
            return ValidateIdentifierSyntax(candidate.Name);
        }

        private static string EscapeInvalidIdentifierChars(string baseIdentifier)
        {
            if (string.IsNullOrWhiteSpace(baseIdentifier))
            {
                return UnknownPropertyName;
            }

            // Disallowed characters are replaced, not dropped: "%rate#1" becomes
            // "PercentrateHash1" and "a b" becomes "a_b", while a leading digit turns into "_", so
            // "1a" becomes "_a".
            StringBuilder builder = new(baseIdentifier.Length);
            char c = baseIdentifier[0];

            if (SyntaxFacts.IsIdentifierStartCharacter(c))
            {
                builder.Append(c);
            }
            else
            {
                builder.Append(c switch
                {
                    Percent => PercentEscaped,
                    Hash => HashEscaped,
                    At => AtEscaped,
                    _ => Underscore,
                });
            }

            for (int i = 1; i < baseIdentifier.Length; i++)
            {
                c = baseIdentifier[i];

                if (SyntaxFacts.IsIdentifierPartCharacter(c))
                {
                    builder.Append(c);
                }
                else
                {
                    builder.Append(c switch
                    {
                        Percent => PercentEscaped,
                        Hash => HashEscaped,
                        At => AtEscaped,
                        _ => Underscore,
                    });
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Tries the name itself, then name_i for up to 30 values of i starting at the last suffix
        /// recorded for that name; e.g. with "id" and "id_1" taken, "id" resolves to "id_2".
        /// </summary>
        private string EnsureIdentifierIsUnique(string identifier, int typeHash)
        {
            if (_usedIdentifiers.Add(identifier))
            {
                return _typeMappingToIdentifier[typeHash] = identifier;
            }

            if (!_identifierMappingToIndex.TryGetValue(identifier, out int fromIndex))
            {
                fromIndex = 1;
            }

            // Starting at the recorded index rechecks that already taken suffix once, then moves
            // on.
            for (int i = fromIndex; i < fromIndex + MaxEscapeCount; i++)
            {
                string identifierWithSuffix = $"{identifier}_{i}";
                if (_usedIdentifiers.Add(identifierWithSuffix))
                {
                    _identifierMappingToIndex[identifier] = i;
                    return _typeMappingToIdentifier[typeHash] = identifierWithSuffix;
                }
            }

            // fallback escape (unlikely)
            identifier = EntityHelpers.EnsureValidCSharpIdentifier(identifier);
            // If the hex-encoded fallback is taken too, resolution fails with a FormatException
            // naming it.
            if (_usedIdentifiers.Add(identifier))
            {
                return _typeMappingToIdentifier[typeHash] = identifier;
            }

            throw new EntitiesBundleFactoryExceptionBuilder(ViewModelResources.EntitiesBundleFactory_SchemaTypeKeywordRequired)
                .WithNodeName(identifier)
                .BuildFormatException();
        }

        public static bool ValidateIdentifierSyntax(string identifier)
        {
            return SyntaxFacts.IsValidIdentifier(identifier) &&
                   !SyntaxFacts.IsKeywordKind(SyntaxFacts.GetKeywordKind(identifier));
        }
    }
}
