/*
 * Shared state for one serialization pass: a stack of variable scopes, the variables created along
 * the way, namespace imports, a set of activities already handled and a map from names to
 * assemblies.
 */
using System;
using System.Activities;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using UiPath.Shared.Extensions;

namespace UiPath.LanguageModel.Workflow.Models
{
    public class LMYamlSerializerContext
    {
        public LMYamlSerializerContext(IEnumerable<string> namespaceImports, IDictionary<string, Assembly> assembliesDict)
        {
            ScopedVariables = new ConcurrentStack<ConcurrentDictionary<string, Type>>();
            NewVariables = new Dictionary<string, Type>();
            NamespaceImports = namespaceImports;
            ProcessedActivities = new HashSet<Activity>();
            AssembliesDict = assembliesDict;
        }

        public ConcurrentStack<ConcurrentDictionary<string, Type>> ScopedVariables { get; }
        public IDictionary<string, Type> NewVariables { get; }
        public IEnumerable<string> NamespaceImports { get; }
        public ISet<Activity> ProcessedActivities { get; }
        public ActivityBuilder ActivityBuilder { get; set; }
        public IDictionary<string, Assembly> AssembliesDict { get; }

        /// <summary>
        /// Builds a new dictionary from every scope. ConcurrentStack enumerates the most recently
        /// pushed scope first, and TryAdd keeps the first value for a name, so inner scopes shadow
        /// outer ones. For example, an outer scope {x: int} under an inner scope {x: string} gives
        /// x: string.
        /// </summary>
        public ConcurrentDictionary<string, Type> GetCurrentScopeVariables()
        {
            var currentScope = new ConcurrentDictionary<string, Type>();
            foreach (var scope in ScopedVariables)
            {
                scope.ForEach(variable => currentScope.TryAdd(variable.Key, variable.Value));
            }
            return currentScope;
        }
    }
}
