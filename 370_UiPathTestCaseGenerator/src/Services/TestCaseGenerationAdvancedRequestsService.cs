/*
 * Turns user regex requests into solver constraints on string variables. At construction each
 * regex request in the user configuration is built into a Z3 regular expression and cached by its
 * text. ApplyAdvancedRequestAssertion then goes through each variable of the node's workflow that
 * has a Regex request and asserts that the variable's solver expression is in the cached or
 * freshly built regex. Patterns the builder rejects are cached as null and add no constraint.
 */
using Microsoft.Z3;
using System;
using System.Collections.Generic;
using UiPath.TestCaseGenerator.Interfaces;
using UiPath.TestCaseGenerator.Models;
using Type = System.Type;

namespace UiPath.TestCaseGenerator.Services
{
    public class TestCaseGenerationAdvancedRequestsService : ITestCaseGenerationAdvancedRequestsService
    {
        private readonly Context _context;
        private readonly Solver _solver;
        private readonly ISymbolicExpressionStore _store;
        private readonly ITestCaseGenerationRegexRequestBuilder _regexExpressionBuilder;
        private readonly ITestCaseGenerationUserRequestService _userRequestService;
        /// <summary>
        /// Maps pattern text to its built expression; a null value marks a rejected pattern, so it
        /// is not built again.
        /// </summary>
        private readonly Dictionary<string, ReExpr> _advancedRegexRequestCache;

        public TestCaseGenerationAdvancedRequestsService(
            Context context,
            Solver solver,
            ISymbolicExpressionStore store,
            Func<Context, ITestCaseGenerationRegexRequestBuilder> regexExpressionParserFactory,
            ITestCaseGenerationUserRequestService userRequestService)
        {
            _context = context;
            _solver = solver;
            _store = store;
            _userRequestService = userRequestService;
            _regexExpressionBuilder = regexExpressionParserFactory(_context);
            // Has to run after _regexExpressionBuilder is assigned, because building the cache
            // uses it.
            _advancedRegexRequestCache = GetAdvancedRegexRequestCache(_userRequestService.UserRequests);
        }

        /// <inheritdoc/>
        public void ApplyAdvancedRequestAssertion(Context context, Solver solver, SmtGraph smtGraph, SmtNode node)
        {
            var workflow = smtGraph.Workflows[node.WorkflowName];
            foreach (var kvp in workflow.Variables)
            {
                var varName = kvp.Key;
                var smtVariable = kvp.Value;
                if (smtVariable.AdvancedRequest == null)
                    continue;
                var advancedRequest = smtVariable.AdvancedRequest;
                if (advancedRequest == null || advancedRequest.Requests.Count == 0)
                    continue;
                // Variables the store cannot resolve to a solver symbol are skipped.
                var solverVariable = _store.GetSolverVariable(varName, workflow, false);
                if (solverVariable == null)
                    continue;

                var expression = solverVariable.Expression;
                foreach (var request in advancedRequest.Requests)
                {
                    // Only string variables take regex constraints; MkInRe needs a sequence, and
                    // the SeqExpr cast relies on this check.
                    if (smtVariable.Type == typeof(string).FullName)
                    {
                        switch (request.Key)
                        {
                            case SmtAdvancedRequestType.Regex:
                                // On a cache hit, a null entry means the pattern was rejected, so
                                // nothing is asserted.
                                if (_advancedRegexRequestCache.TryGetValue(request.Value.ToString(), out var regexExpr))
                                {
                                    if (regexExpr != null)
                                        _solver.Assert(_context.MkInRe((SeqExpr)expression, regexExpr));
                                }
                                else
                                {
                                    // Patterns not seen at construction are built on demand and
                                    // cached, including null results, so each pattern is built
                                    // once.
                                    var regex = _regexExpressionBuilder.BuildRegexExpr(request.Value.ToString());
                                    _advancedRegexRequestCache.Add(request.Value.ToString(), regex);
                                    if (regex != null)
                                        _solver.Assert(_context.MkInRe((SeqExpr)expression, regex));
                                }
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds each distinct Regex request text once across all request models; other request
        /// types are ignored.
        /// </summary>
        private Dictionary<string, ReExpr> GetAdvancedRegexRequestCache(List<TestCaseGenerationUserRequestModel> userRequestModels)
        {
            var regexCache = new Dictionary<string, ReExpr>();
            foreach (var userRequestModel in userRequestModels)
            {
                foreach (var advRequest in userRequestModel.Requests)
                {
                    switch (advRequest.RequestType)
                    {
                        case TestCaseGenerationRequestType.Regex:
                            if (!regexCache.TryGetValue(advRequest.RequestData, out var regex))
                            {
                                regexCache.Add(advRequest.RequestData, _regexExpressionBuilder.BuildRegexExpr(advRequest.RequestData));
                            }
                            break;
                    }
                }
            }
            return regexCache;
        }
    }
}
