/*
 * Keeps one alias per id and a set of every alias in use, so that a new alias can be rejected when
 * it clashes, ignoring case, with one already taken. Clashes are allowed only when duplicated
 * aliases are enabled. Registering or deleting a mapping raises AliasChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentExtraction.ConfigureExtractors.ViewModels.Aliases
{
    internal class AliasMapper : IAliasMapper
    {
        public event EventHandler<string> AliasChanged;
        private readonly Dictionary<string, string> _actvToAlias = new Dictionary<string, string>();
        /// <summary>
        /// Uses the default comparer; IsAliasValid compares against it ignoring case through LINQ
        /// Contains.
        /// </summary>
        private readonly HashSet<string> _aliases = new HashSet<string>();
        private readonly bool _supportsDuplicatedAliases;

        public AliasMapper(Dictionary<string, string> aliases, bool supportsDuplicatedAliases)
        {
            _supportsDuplicatedAliases = supportsDuplicatedAliases;
            if (aliases == null)
            {
                // A null dictionary leaves the mapper empty, though the duplicate flag is still
                // stored.
                return;
            }

            foreach (var pair in aliases)
            {
                _actvToAlias[pair.Key] = pair.Value;
                _aliases.Add(pair.Value);
            }
        }

        public void RegisterAlias(string id, string alias)
        {
            // Overwrites any alias this id had before; AliasChanged then carries the new alias.
            _actvToAlias[id] = alias;
            _aliases.Add(alias);

            OnAliasChanged(alias);
        }

        public void DeleteMapping(string id)
        {
            if (_actvToAlias.TryGetValue(id, out string oldAlias))
            {
                _actvToAlias.Remove(id);
                _aliases.Remove(oldAlias);
            }
            // Raised even when the id had no mapping, in which case the argument is null.
            OnAliasChanged(oldAlias);
        }

        /// <summary>
        /// Example: with id "a" mapped to "Total", ("a", "total") is valid because it is the id's
        /// own alias, while ("b", "TOTAL") is rejected as taken.
        /// </summary>
        public bool IsAliasValid(string id, string alias)
        {
            if (_supportsDuplicatedAliases)
            {
                return true;
            }

            if (_actvToAlias.TryGetValue(id, out string oldAlias))
            {
                if (string.Equals(alias, oldAlias, StringComparison.InvariantCultureIgnoreCase))
                    return true;
            }
            return !_aliases.Contains(alias, StringComparer.InvariantCultureIgnoreCase);
        }

        public bool TryGetAlias(string id, out string alias)
        {
            return _actvToAlias.TryGetValue(id, out alias);
        }

        protected virtual void OnAliasChanged(string alias)
        {
            AliasChanged?.Invoke(this, alias);
        }
    }
}
