using Microsoft.Z3;

namespace UiPath.TestCaseGenerator.Models
{
    /// <summary>
    /// One version of a variable in the solver: the constant's name and the constant itself.
    /// </summary>
    public class SmtSolverVariable
    {
        public SmtSolverVariable(Symbol symbol, Expr expression)
        {
            Symbol = symbol;
            Expression = expression;
        }

        public Symbol Symbol { get; }

        public Expr Expression { get; }
    }
}
