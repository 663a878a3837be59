/*
 * Turns a satisfiable Z3 model into one test case, a dictionary from the entry-point workflow's
 * argument names to typed values. TryFindSolution checks the shared solver, builds a first
 * solution and marks the visited nodes as covered. It then asks the advanced-request service to
 * add regex assertions and rebuilds the solution if the solver still accepts them. String inputs
 * that no assertion mentions, and string values holding a !number! placeholder, are then replaced
 * by random alphanumeric strings, with equal placeholder numbers sharing one replacement. Graph,
 * solver and context are fixed at construction, so every call works on the same solver state.
 */
using Microsoft.Z3;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UiPath.Shared.Extensions;
using UiPath.TestCaseGenerator.Interfaces;
using UiPath.TestCaseGenerator.Models;
using UiPath.TestCaseGenerator.Extensions;
using UiPath.TestCaseGenerator.Parsers;

namespace UiPath.TestCaseGenerator.Services
{
    ///<inheritdoc cref="ISmtSolutionFinder"/>
    public class SmtSolutionFinder : ISmtSolutionFinder
    {
        /// <summary>
        /// One generator shared by all calls, with no explicit seed, so replacement strings differ
        /// from run to run.
        /// </summary>
        private readonly Random _random = new Random();
        private readonly SmtGraph _graph;
        private readonly Solver _solver;
        private readonly Context _context;
        private readonly ITestCaseGenerationAdvancedRequestsService _advancedRequestsService;
        private readonly ISmtValueTypeBuilder _smtValueTypeBuilder;
        private readonly ISymbolicExpressionStore _symbolicExpressionStore;
        /// <summary>
        /// Random.Next excludes its upper bound, so generated strings are 10 to 14 characters long;
        /// the minimum also serves as the retry budget in ReplaceSolutions.
        /// </summary>
        private const int _randomStringMinLen = 10;
        private const int _randomStringMaxLen = 15;

        ///<inheritdoc/>
        public SmtSolutionFinder(
            SmtGraph graph,
            Solver solver,
            Context context,
            ISymbolicExpressionStore symbolicExpressionStore,
            Func<Context, Solver, ITestCaseGenerationAdvancedRequestsService> advancedRequestServiceFactory,
            ISmtValueTypeBuilder smtValueTypeBuilder)
        {
            _graph = graph;
            _solver = solver;
            _context = context;
            // The advanced-request service is built over this same context and solver, so the
            // assertions it adds are seen by the Check calls here.
            _advancedRequestsService = advancedRequestServiceFactory(_context, _solver);
            _smtValueTypeBuilder = smtValueTypeBuilder;
            _symbolicExpressionStore = symbolicExpressionStore;
        }

        ///<inheritdoc/>
        public SmtGraph Graph => _graph;
        ///<inheritdoc/>
        public Solver Solver => _solver;

        ///<inheritdoc/>
        public Dictionary<string, object> BuildSolution()
        {
            // The entry point is the workflow that owns the graph's start node; only its arguments
            // make it into a solution.
            var entryPointWorkflow = _graph.Workflows[_graph.Nodes[_graph.StartNode].WorkflowName];
            // Keyed by fully qualified name so model constant names can be looked up directly; the
            // value is the simple name used as the solution key.
            var inputArguments = entryPointWorkflow.InputArguments.ToDictionary(a => a.GetFullyQualifiedVariableName(entryPointWorkflow), a => a);
            var outputArguments = entryPointWorkflow.OutputArguments.ToDictionary(a => a.GetFullyQualifiedVariableName(entryPointWorkflow), a => a);
            var inputOutputArguments = entryPointWorkflow.InputOutputArguments.ToDictionary(a => a.GetFullyQualifiedVariableName(entryPointWorkflow), a => a);

            var solution = new Dictionary<string, object>();
            var lookup = new Dictionary<string, (string variableName, string inputVariableName)>();
            // First pass: inputs take their model value directly. In/out and output arguments
            // instead record which solver symbol holds their final value, mapped to (variable
            // name, solution key).
            foreach (var symbol in _solver.Model.Consts)
            {
                var key = symbol.Key.Name.ToString();

                if (inputArguments.TryGetValue(key, out var variableName))
                {
                    var type = Type.GetType(entryPointWorkflow.Variables[variableName].Type);
                    solution.Add(variableName, _smtValueTypeBuilder.BuildTypedValue(symbol.Value, type));
                }
                if (inputOutputArguments.TryGetValue(key, out var targetVariableName))
                {
                    var type = Type.GetType(entryPointWorkflow.Variables[targetVariableName].Type);
                    solution.Add(targetVariableName, _smtValueTypeBuilder.BuildTypedValue(symbol.Value, type));
                    // In/out arguments end up with two entries: the starting value under the plain
                    // name, and the final value under name + "_out" through the lookup.
                    lookup.Add(_symbolicExpressionStore.GetSolverVariable(targetVariableName, entryPointWorkflow, false).Symbol.ToString(), (targetVariableName, targetVariableName + "_out"));
                }
                if (outputArguments.TryGetValue(key, out var tName))
                {
                    // Output arguments only get a final value, stored under their own name.
                    lookup.Add(_symbolicExpressionStore.GetSolverVariable(tName, entryPointWorkflow, false).Symbol.ToString(), (tName, tName ?? ""));
                }
            }
            // The lookup is complete only after the first pass, so a second pass over the
            // constants is needed to catch symbols that came earlier.
            if (lookup.Count > 0)
            {
                foreach (var symbol in _solver.Model.Consts)
                {
                    var key = symbol.Key.Name.ToString();
                    if (lookup.TryGetValue(key, out var inputOutputTuple))
                    {
                        var type = Type.GetType(entryPointWorkflow.Variables[inputOutputTuple.variableName].Type);
                        // Dictionary.Add throws on a repeated key, so each solution key must be
                        // produced only once across both passes.
                        solution.Add(inputOutputTuple.inputVariableName, _smtValueTypeBuilder.BuildTypedValue(symbol.Value, type));
                    }
                }
            }
            return solution;
        }

        ///<inheritdoc/>
        public void TryFindSolution(
            SmtNode node,
            Dictionary<SmtNode, int> visitedNodes,
            HashSet<SmtNode> coveredNodes,
            HashSet<Dictionary<string, object>> solutions)
        {
            // Returns when every visited node is already covered by an earlier solution; an empty
            // visitedNodes also returns here, because All is true on an empty set.
            if (visitedNodes.Keys.All(n => coveredNodes.Contains(n)))
            {
                return;
            }
            // Nothing is recorded and coverage stays unchanged unless the solver reports
            // SATISFIABLE.
            if (_solver.Check() != Status.SATISFIABLE)
            {
                return;
            }

            var solution = BuildSolution();

            // Coverage is marked before the advanced requests, so the path counts as covered even
            // if the regex constraints later make it unsatisfiable.
            foreach (var n in visitedNodes.Keys)
            {
                coveredNodes.Add(n);
            }

            // Skip(1) leaves out the solver's first assertion; the rest are searched for mentions
            // of input arguments.
            BoolExpr[] assignedAssertions = _solver.Assertions.Skip(1).ToArray();
            _advancedRequestsService.ApplyAdvancedRequestAssertion(_context, _solver, _graph, node);
            // If the added regex constraints still allow a model, that model and the larger
            // assertion set replace the first ones; otherwise the unconstrained solution is kept.
            if (_solver.Check() == Status.SATISFIABLE)
            {
                solution = BuildSolution();
                assignedAssertions = _solver.Assertions.Skip(1).ToArray();
            }
            // Only string-valued keys are candidates for random replacement.
            var placeholders = GetReplaceableArgumentValues(assignedAssertions,
                            solution.Where(x => x.Value is string)
                                .Select(x => x.Key)
                                .ToHashSet());
            ReplaceSolutions(placeholders, solution);
            // A HashSet of dictionaries compares by reference, so equal solutions from different
            // paths are both kept.
            solutions.Add(solution);
        }

        /// <summary>
        /// Depth-first walk over the expression tree with an explicit stack, collecting each
        /// sub-expression whose text equals a key; Ids of popped nodes are remembered so shared
        /// subterms are not walked again. For (= x "abc") with key x the result is {x}.
        /// </summary>
        private HashSet<string> GetUsedKeysInAssertion(Expr assertion, HashSet<string> keys)
        {
            var relatedAssertions = new Stack<Expr>();
            var visited = new HashSet<uint>();
            var result = new HashSet<string>();

            relatedAssertions.Push(assertion);

            while (relatedAssertions.Count > 0)
            {
                var innerAssertion = relatedAssertions.Pop();
                visited.Add(innerAssertion.Id);
                if (keys.Contains(innerAssertion.ToString()))
                {
                    result.Add(innerAssertion.ToString());
                }
                innerAssertion.Args?.ForEach(arg =>
                {
                    if (!visited.Contains(arg.Id))
                    {
                        relatedAssertions.Push(arg);
                    }
                });
            }
            return result;
        }

        /// <summary>
        /// Returns the simple names of string input and in/out arguments that appear in no
        /// assertion; the solver places no constraint on those values.
        /// </summary>
        private HashSet<string> GetReplaceableArgumentValues(Expr[] assertions, HashSet<string> args)
        {
            var result = new HashSet<string>();
            var entryPointWorkflow = _graph.Workflows[_graph.Nodes[_graph.StartNode].WorkflowName];
            // IntersectWith changes the passed set in place, narrowing the string solution keys to
            // input or in/out arguments.
            args.IntersectWith(entryPointWorkflow.InputArguments.Concat(entryPointWorkflow.InputOutputArguments));
            var allArgs = args.Select(x => x.GetFullyQualifiedVariableName(entryPointWorkflow)).ToHashSet();
            foreach (var assertion in assertions)
            {
                result.AddRange(GetUsedKeysInAssertion(assertion, allArgs));
            }

            // Converted back to simple names so they match the solution keys.
            return allArgs.Except(result).Select(x => x.GetSimpleName(entryPointWorkflow)).ToHashSet();
        }

        private void ReplaceSolutions(HashSet<string> fullyQualifiedKeys, Dictionary<string, object> solutions)
        {
            var replaceableDictionary = new Dictionary<int, string>();
            var generatedRandomStrings = new HashSet<string>();
            // ToList takes a snapshot of the keys so values can be reassigned while looping.
            foreach (var solutionKey in solutions.Keys.ToList())
            {
                // An unconstrained argument gets a fresh random string; it has no '!', so the
                // placeholder check below does not match it.
                if (fullyQualifiedKeys.Contains(solutionKey))
                {
                    solutions[solutionKey] = RandomAlphaNumericString(_random, _randomStringMinLen, _randomStringMaxLen);
                }

                // A value such as "!3!" is a placeholder: every key holding number 3 gets the same
                // replacement, so two arguments both "!3!" end up equal.
                if (solutions[solutionKey] is string solutionString && TryGetPlaceholder(solutionString, out var placeholderValue))
                {
                    if (replaceableDictionary.TryGetValue(placeholderValue, out var replacementValue))
                    {
                        solutions[solutionKey] = replacementValue;
                    }
                    else
                    {
                        replaceableDictionary[placeholderValue] = RandomAlphaNumericString(_random, _randomStringMinLen, _randomStringMaxLen);
                        // Allows up to 9 regenerations (10 pre-decremented to 1) to avoid giving
                        // two different placeholders the same string.
                        var currentTries = _randomStringMinLen;
                        while (generatedRandomStrings.Contains(replaceableDictionary[placeholderValue]) && (--currentTries) > 0)
                        {
                            replaceableDictionary[placeholderValue] = RandomAlphaNumericString(_random, _randomStringMinLen, _randomStringMaxLen);
                        }
                        generatedRandomStrings.Add(replaceableDictionary[placeholderValue]);
                        solutions[solutionKey] = replaceableDictionary[placeholderValue];
                    }
                }
            }
        }

        private static string RandomAlphaNumericString(Random r, int minLength, int maxLength)
        {
            // Length is drawn from [minLength, maxLength), and each character is picked uniformly
            // from 62 letters and digits.
            int length = r.Next(minLength, maxLength);
            return new string(Enumerable.Repeat("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789", length)
                .Select(s => s[r.Next(s.Length)]).ToArray());
        }

        /// <summary>
        /// Finds the first !digits! run anywhere in value, not only as the whole string, and parses
        /// the digits between the bangs, so "x!12!y" yields 12. Digit runs too long for int make
        /// TryParse fail and return false.
        /// </summary>
        private static bool TryGetPlaceholder(string value, out int val)
        {
            val = 0;
            Match stringPlaceholderMatch = RegexMatchAnyString.Value.Match(value);
            return stringPlaceholderMatch.Success
                   && stringPlaceholderMatch.Value.Length > 1
                   && int.TryParse(stringPlaceholderMatch.Value.Substring(1, stringPlaceholderMatch.Length - 2), out val);
        }

        /// <summary>
        /// Lazy so the compiled regex is built once, on first use, and shared by all instances.
        /// </summary>
        private static Lazy<Regex> RegexMatchAnyString = new Lazy<Regex>(() => new Regex("\\!\\d+\\!", RegexOptions.Compiled));
    }
}
