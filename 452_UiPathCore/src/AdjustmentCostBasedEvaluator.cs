/*
 * Scores how well an element's attribute value fits a selector attribute value, as the share of
 * the matched value that the matcher keeps in common. The UiElement and SelectorAttribute
 * overloads both pass into the string-based overload. Element values are read once per element and
 * attribute name and then cached.
 */
using System;
using System.Collections.Generic;
using UiPath.Core;

namespace UiPath.Core
{
    public class AdjustmentCostBasedEvaluator : IAttributeScoreEvaluator
    {
        /// <summary>
        /// Cache keyed by element and attribute name. Entries are never removed, so a value first
        /// read stays in use for this evaluator's lifetime.
        /// </summary>
        private Dictionary<Tuple<UiElement, string>, string> _nodeAttributes;

        public IAttributeMatcher Matcher { get; private set; }

        public AdjustmentCostBasedEvaluator(IAttributeMatcher matcher)
        {
            _nodeAttributes = new Dictionary<Tuple<UiElement, string>, string>();
            Matcher = matcher;
        }

        public float Score(UiElement elem, SelectorAttribute attribute)
        {
            return Score(elem, attribute.GetName(), attribute.GetValue().ToString());
        }

        public float Score(UiElement elem, string attributeName, string attributeValue)
        {
            return Score(GetAttributeValue(elem, attributeName), attributeName, attributeValue);
        }

        public float Score(string elemValue, string attributeName, string attributeValue)
        {
            var myresult = Matcher.Match(attributeName, attributeValue, elemValue);

            // For example, a common value of 3 characters against an Arg1 of 12 gives 0.25. An
            // empty Arg1 divides by zero and yields NaN or infinity.
            return myresult.CommonValue.Length / (float)myresult.Arg1.Length;
        }

        private string GetAttributeValue(UiElement element, string attrName)
        {
            var tup = new Tuple<UiElement, string>(element, attrName);
            if (!_nodeAttributes.ContainsKey(tup))
            {
                _nodeAttributes[tup] = element.Get(attrName, false).ToString();
            }
            return _nodeAttributes[tup];
        }
    }
}
