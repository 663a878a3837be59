/*
 * Declares one operation that applies an advanced-request assertion for a graph node, given the Z3
 * context and solver.
 */
using Microsoft.Z3;
using UiPath.TestCaseGenerator.Models;

namespace UiPath.TestCaseGenerator.Interfaces
{
    public interface ITestCaseGenerationAdvancedRequestsService
    {
        void ApplyAdvancedRequestAssertion(Context context, Solver solver, SmtGraph smtGraph, SmtNode node);
    }
}
