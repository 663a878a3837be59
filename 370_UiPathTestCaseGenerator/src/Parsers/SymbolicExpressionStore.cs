using System.Collections.Generic;
using Microsoft.Z3;
using UiPath.TestCaseGenerator.Extensions;
using UiPath.TestCaseGenerator.Interfaces;
using UiPath.TestCaseGenerator.Models;
using UiPath.TestCaseGenerator.Utils;

namespace UiPath.TestCaseGenerator.Parsers
{
    /// <summary>
    /// Keeps each variable's versions in the solver: the first is named by the variable's fully
    /// qualified name (the value it comes in with), each later one adds "@" and its number. The
    /// variable's type picks the sort: integers, reals, booleans, else strings.
    /// </summary>
    public class SymbolicExpressionStore : ISymbolicExpressionStore
    {
        private readonly Context _context;
        private readonly Dictionary<string, (int Version, SmtSolverVariable Variable)> _current = new Dictionary<string, (int, SmtSolverVariable)>();

        public SymbolicExpressionStore(Context context)
        {
            _context = context;
        }

        public SmtSolverVariable GetSolverVariable(string variableName, SmtWorkflow workflow, bool createNewVersion)
        {
            var name = variableName.GetFullyQualifiedVariableName(workflow);
            var known = _current.TryGetValue(name, out var current);
            if (!createNewVersion)
            {
                return known ? current.Variable : null;
            }
            if (!workflow.Variables.TryGetValue(variableName, out var variable))
            {
                return null;
            }

            var version = known ? current.Version + 1 : 0;
            var symbol = _context.MkSymbol(version == 0 ? name : $"{name}@{version}");
            var solverVariable = new SmtSolverVariable(symbol, _context.MkConst(symbol, GetSort(variable.Type)));
            _current[name] = (version, solverVariable);
            return solverVariable;
        }

        private Sort GetSort(string type)
        {
            if (SmtGraphUtils.IntegerTypeFullNames.Contains(type) || SmtGraphUtils.IntegerTypeNames.Contains(type?.ToLowerInvariant()))
                return _context.IntSort;
            if (SmtGraphUtils.RealTypeFullNames.Contains(type) || SmtGraphUtils.RealTypeNames.Contains(type?.ToLowerInvariant()))
                return _context.RealSort;
            if (type == typeof(bool).FullName)
                return _context.BoolSort;
            return _context.StringSort;
        }
    }
}
