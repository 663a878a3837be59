/*
 * Per-generation state for building workflows: stacks of variable scopes and renamed-variable
 * scopes, the types seen in scope, the collected errors, namespace imports and assemblies. The
 * constructor pushes the globals as the bottom scope, and later pushes become inner scopes, which
 * lookups search first because Stack enumerates from the top. Name lookups let inner scopes win,
 * and TryGetRenamedIdentifier finds a rename whose old name appears in an expression.
 */
using System;
using System.Activities;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UiPath.Shared.Extensions;
using static UiPath.LanguageModel.Workflow.Utils.DeserializerUtils;

namespace UiPath.LanguageModel.Workflow.Models
{
    internal class WorkflowGeneratorContext
    {
        public WorkflowGeneratorContext(
            IDictionary<string, Type> globals,
            IEnumerable<string> namespaceImports = null,
            IDictionary<string, string> renamedVariables = null,
            ConcurrentBag<string> errors = null,
            IDictionary<string, Assembly> assembliesDict = null)
        {
            Variables.Push(globals);
            // Renames are pushed only when given, so RenamedVariables may start empty, and
            // TryGetRenamedIdentifier then returns false.
            if (renamedVariables != null) RenamedVariables.Push(renamedVariables);
            NamespaceImports = namespaceImports;
            // Errors and AssembliesDict fall back to new empty collections, while NamespaceImports
            // may stay null.
            Errors = errors ?? new ConcurrentBag<string>();
            AssembliesDict = assembliesDict ?? new Dictionary<string, Assembly>();
        }

        public Stack<IDictionary<string, Type>> Variables { get; } = new();
        public Stack<IDictionary<string, string>> RenamedVariables { get; } = new();
        public HashSet<Type> ScopedTypes { get; } = new();
        public ConcurrentBag<string> Errors { get; }
        public IEnumerable<string> NamespaceImports { get; set; }
        public IDictionary<string, Assembly> AssembliesDict { get; set; }

        public Activity CurrentProcessingActivity { get; set; }
        public IDictionary<string, Type> GetCurrentScopeVariables()
        {
            // For example, globals {a: int} under an inner scope {a: string, b: bool} give a:
            // string and b: bool, because TryAdd keeps the first value, which comes from the
            // innermost scope.
            var currentScope = new Dictionary<string, Type>();
            foreach (var scope in Variables)
            {
                scope.ForEach(variable => currentScope.TryAdd(variable.Key, variable.Value));
            }
            return currentScope;
        }

        public bool TryGetVariableType(string identifier, out Type type)
        {
            type = null;
            // The first scope from the top that holds the name wins, so an inner declaration hides
            // a global of the same name.
            var scope = Variables.FirstOrDefault(scope => scope.ContainsKey(identifier));
            if (scope == null)
            {
                return false;
            }
            type = scope[identifier];
            return true;
        }

        /// <summary>
        /// A scope is first chosen by ExpressionContainsVar, and then the name is taken by
        /// ExpressionContainsVar.
        /// </summary>
        public bool TryGetRenamedIdentifier(string expression, out string oldIdentifier, out string newIdentifier)
        {
            oldIdentifier = newIdentifier = null;
            var scope = RenamedVariables.FirstOrDefault(scope => scope.Keys.Any(name => ExpressionContainsVar(expression, name)));
            if (scope == null)
            {
                return false;
            }
            // The chosen scope holds at least one key that ExpressionContainsVar matches, so First
            // finds it.
            oldIdentifier = scope.Keys.Where(name => ExpressionContainsVar(expression, name)).First();

            newIdentifier = scope[oldIdentifier];
            return true;
        }
    }
}
