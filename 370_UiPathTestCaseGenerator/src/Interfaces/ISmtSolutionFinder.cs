/*
 * Declares a solution search over an SmtGraph from a starting node, using a Z3 Solver, that
 * gathers name-to-value maps into a shared set.
 */
using System.Collections.Generic;
using UiPath.TestCaseGenerator.Models;

namespace UiPath.TestCaseGenerator.Interfaces
{
    public interface ISmtSolutionFinder
    {
        /// <summary>
        /// Results are added to solutions; because Dictionary keeps reference equality, maps with
        /// equal contents are still stored separately.
        /// </summary>
        void TryFindSolution(SmtNode node, Dictionary<SmtNode, int> visitedNodes,
            HashSet<SmtNode> coveredNodes,
            HashSet<Dictionary<string, object>> solutions);

        Dictionary<string, object> BuildSolution();

        SmtGraph Graph { get; }
        Microsoft.Z3.Solver Solver { get; }
    }
}
