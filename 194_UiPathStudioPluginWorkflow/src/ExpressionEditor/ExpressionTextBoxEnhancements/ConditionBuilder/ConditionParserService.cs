/*
 * Converts between condition expression strings and the ConditionGroupViewModel the condition
 * builder edits. TryParse tokenizes the text into a ConditionCollection. It turns each node into a
 * row through the view-model factory and copies the collection's logical operator. Empty input
 * instead produces a single blank row under AlwaysTrue. GetExpression reverses this: each row's
 * operand text goes back through the tokenizer, and the rows are joined with the operator text.
 */
using System;
using System.Linq;
using System.Activities.Presentation.Model;
using UiPath.Shared;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ConditionBuilder
{
    public class ConditionParserService : IConditionParser
    {
        private readonly IConditionTokenizer _tokenizer;
        private readonly IConditionViewModelFactory _modelFactory;

        public ConditionParserService(IConditionTokenizer tokenizer, IConditionViewModelFactory modelFactory)
        {
            _tokenizer = tokenizer;
            _modelFactory = modelFactory;
        }

        public ConditionGroupViewModel TryParse(string expression, out bool isValid)
        {
            var result = new ConditionGroupViewModel();

            try
            {
                var conditionCollection = new ConditionCollection();
                if (!string.IsNullOrEmpty(expression))
                {
                    conditionCollection = _tokenizer.Parse(expression); 
                }
                else
                {
                    // Seeding one blank row gives the builder something to edit when there is no
                    // expression yet.
                    conditionCollection.Operator = LogicalOperator.AlwaysTrue;
                    conditionCollection.Add(new ConditionNode(null,null,CodeAnalysis.Operator.EmptyString));
                }
                foreach (var cn in conditionCollection)
                {
                    var conditionModel = _modelFactory.Create(cn.Left, cn.Right, cn.Operator);
                    result.Conditions.Add(conditionModel);
                }

                // A null operator from the tokenizer defaults to AlwaysTrue.
                result.LogicalOperator = conditionCollection.Operator ?? LogicalOperator.AlwaysTrue;
                isValid = true;
                return result;
            }
            catch (Exception e)
            {
                // On an exception, the group is still returned and may hold rows added before the
                // failure, so callers should check isValid.
                isValid = false;
                e.Trace();
            }

            return result;
        }

        public string GetExpression(ConditionGroupViewModel group)
        {
            // The operator text is padded with spaces. For example, rows x and y with operator
            // text op join as "x op y".
            string op = " " + _tokenizer.GetExpression(group.LogicalOperator) + " ";
            var expressions = group.Conditions.Select(condition => GetExpression(condition)).Where(value => value != null);
            // Rows whose expression is null are dropped. When no rows remain, the result is null
            // rather than an empty string.
            if (!expressions.Any())
            {
                return null;
            }
            return string.Join(op, expressions);
        }

        public string GetExpression(ConditionViewModel condition)
        {
            if (condition == null )
            {
                return null;
            }
            string left = GetValue(condition.Left);
            string right = GetValue(condition.Right);
            return _tokenizer.GetExpression(left,right, condition.Operator);
        }

        private string GetValue(ModelItem item)
        {
            // Returns text only when the item holds an ActivityForBinding whose argument
            // expression is a text expression. Operands created without a value have no argument,
            // so they read back as null.
            return ((item?.GetCurrentValue() as Plugin.Workflow.Shared.Extensions.ActivityForBinding)?.Argument?.Expression as System.Activities.Expressions.ITextExpression)?.ExpressionText;
        }
    }
}
