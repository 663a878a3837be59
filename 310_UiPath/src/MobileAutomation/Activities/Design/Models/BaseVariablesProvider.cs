/*
 * Keeps a name-keyed cache of variable and argument descriptions and layers add, rename,
 * default-value and lookup operations over it. Derived classes supply the dictionary, the
 * name-validity rule and the SaveChanges step. Arguments and Variables are filtered views of the
 * same cache. AddOrUpdate sends each item to AddVariable when its name is new and to
 * UpdateVariableDefaultValue when it is already cached.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UiPath.MobileAutomation.Contracts;
using UiPath.MobileAutomation.Enums;
using UiPath.MobileAutomation.Models;

namespace UiPath.MobileAutomation.Activities.Design.Models
{
    internal abstract class BaseVariablesProvider : IVariablesProvider
    {
        protected BaseVariablesProvider()
        {
        }

        public abstract void SaveChanges(bool forceRefresh = true);

        protected abstract IDictionary<string, VariableInfo> Cache { get; }

        /// <summary>
        /// Lazy query, evaluated again on every enumeration; a null cached entry yields a null
        /// VariableType and so is skipped.
        /// </summary>
        public IEnumerable<VariableInfo> Arguments =>
            from a in Cache
            where a.Value?.VariableType == VariableType.Argument
            select a.Value;

        public IEnumerable<VariableInfo> Variables =>
            from v in Cache
            where v.Value?.VariableType == VariableType.Variable
            select v.Value;

        public virtual void AddVariables(IEnumerable<VariableInfo> variables)
        {
            if (variables == null)
            {
                return;
            }

            foreach (var v in variables)
            {
                AddVariable(v);
            }
        }

        /// <summary>
        /// Names rejected by IsValidVariableName are dropped silently; a name already in the cache
        /// makes IDictionary.Add throw, which TryAddOrUpdate catches.
        /// </summary>
        public virtual void AddVariable(VariableInfo variable)
        {
            if (!IsValidVariableName(variable.Name))
                return;

            Cache.Add(variable.Name, variable);
        }

        public virtual bool TryGetVariable(string name, out VariableInfo variable)
        {
            return Cache.TryGetValue(name, out variable);
        }

        /// <summary>
        /// An invalid new name or an unknown old name makes this a no-op. Only entries of kind
        /// Variable flagged IsNew may be renamed; anything else throws InvalidOperationException.
        /// </summary>
        public virtual void UpdateVariableName(string variableName, string newVariableName)
        {
            if (!IsValidVariableName(newVariableName))
                return;

            if (!Cache.TryGetValue(variableName, out var variableInfo)) return;
            if (variableInfo?.VariableType != VariableType.Variable || !variableInfo.IsNew)
                throw new InvalidOperationException();

            // Add runs before Remove, so if newVariableName is already taken (including
            // newVariableName equal to variableName) Add throws and the old entry stays intact.
            Cache.Add(
                newVariableName,
                variableInfo.SetVariableName(newVariableName));

            Cache.Remove(variableName);
        }

        public virtual void UpdateVariableDefaultValue(string variableName, object defaultValue)
        {
            if (!Cache.TryGetValue(variableName, out var variableInfo))
                return;

            // Defaults change only for string or int variables, or when clearing to null; for
            // example a bool variable given true keeps its old default, but given null is cleared.
            if (variableInfo.Type == typeof(string) || variableInfo.Type == typeof(int) || defaultValue == null)
                Cache[variableName] = variableInfo.SetDefaultValue(defaultValue);
        }

        public virtual bool TryGetDefaultVariableValueAsObject(string variableName, out object value)
        {
            value = null;
            if (!Cache.TryGetValue(variableName, out var variableInfo) || variableInfo == null)
            {
                return false;
            }

            value = variableInfo.DefaultValue;
            // True only when the entry exists and has a non-null default; value stays null
            // otherwise.
            return variableInfo.DefaultValue != null;
        }

        public abstract bool IsValidVariableName(string name);

        public virtual void AddOrUpdate(IEnumerable<VariableInfo> variables)
        {
            // Materialized once so the source is enumerated a single time.
            var variableList = variables?.ToArray();
            if (variableList == null || !variableList.Any())
                return;

            foreach (var variable in variableList)
            {
                TryAddOrUpdate(variable);
            }
        }

        private void TryAddOrUpdate(VariableInfo variable)
        {
            if (variable == null)
                return;
            try
            {
                if (Cache.TryGetValue(variable.Name, out var oldVariable))
                {
                    // != on object compares references, so two separately boxed 5s still trigger
                    // an update, which rewrites the same value.
                    if (oldVariable.DefaultValue != variable.DefaultValue)
                    {
                        UpdateVariableDefaultValue(variable.Name, variable.DefaultValue);
                    }
                }
                else
                {
                    AddVariable(variable);
                }
            }
            catch
            {
                // Any failure is swallowed; the assert fires only in debug builds, and the loop
                // moves on to the next item.
                Debug.Assert(false);
            }
        }
    }
}
