/*
 * Turns expression text into a binary tree. Tokens from MToken.Tokenize go through a shunting-yard
 * pass into postfix order, then a stack builds nodes whose operator tokens own their two operand
 * subtrees. Leaves hold operand tokens with null children. Parse is the only entry point, and the
 * two private passes must run in this order.
 */
using System.Collections.Generic;
using UiPath.TorvaVio.BusinessRules.Trees;

namespace UiPath.TorvaVio.BusinessRules.Expressions
{
    public class MExpression : IBinaryTree<MExpression, MToken>
    {
        public MExpression()
        {
        }
        
        public MExpression(MToken token) : this(null, token, null)
        {
        }

        public MExpression(MExpression left, MToken token, MExpression right)
        {
            Left = left;
            Value = token;
            Right = right;
        }
        
        public MExpression Left { get; set; }
        public MExpression Right { get; set; }
        public MToken Value { get; set; }

        public static MExpression Parse(string input)
        {
            return PostFixToMExpression(InfixToPostFix(MToken.Tokenize(input)));
        }

        /// <summary>
        /// Operands go straight to output. An operator first pops every stacked operator of equal
        /// or higher Priority, so operators of equal priority group left to right. Example: for a
        /// op1 b op2 c with op1 no lower than op2, the output is a b op1 c op2.
        /// </summary>
        private static Queue<MToken> InfixToPostFix(Queue<MToken> infix)
        {
            var operators = new Stack<MToken>();
            var postfix = new Queue<MToken>();

            while (infix.TryDequeue(out var current))
            {
                if (!current.IsOperator)
                {
                    postfix.Enqueue(current);
                    continue;
                }

                if (current.IsLeftParanthesis)
                {
                    operators.Push(current);
                    continue;
                }

                // A right parenthesis flushes operators back to the matching left one, which is
                // then dropped, so parentheses never reach the postfix queue.
                if (current.IsRightParanthesis)
                {
                    while (operators.TryPop(out var o))
                    {
                        if (o.IsLeftParanthesis)
                        {
                            break;
                        }

                        postfix.Enqueue(o);
                    }

                    continue;
                }

                while (operators.TryPeek(out var o))
                {
                    if (o.IsLeftParanthesis || o.Priority < current.Priority)
                    {
                        break;
                    }

                    postfix.Enqueue(operators.Pop());
                }

                operators.Push(current);
            }

            // Operators still stacked at the end are emitted last in, first out.
            while (operators.TryPop(out var o))
            {
                postfix.Enqueue(o);
            }

            return postfix;
        }

        /// <summary>
        /// Each operator pops its right operand first and then its left, because postfix order puts
        /// the left operand earlier. Malformed postfix makes Stack.Pop throw
        /// InvalidOperationException.
        /// </summary>
        private static MExpression PostFixToMExpression(Queue<MToken> postfix)
        {
            var stack = new Stack<MExpression>();
            while (postfix.TryDequeue(out var current))
            {
                if (!current.IsOperator)
                {
                    stack.Push(new MExpression(current));
                    continue;
                }

                var right = stack.Pop();
                var left = stack.Pop();
                stack.Push(new MExpression(left, current, right));
            }

            return stack.Pop();
        }
    }
}
