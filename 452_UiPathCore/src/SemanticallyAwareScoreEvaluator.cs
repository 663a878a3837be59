/*
 * Scores selector attributes, passing every attribute except those named "tag" and "role" to a
 * wrapped default evaluator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Core;

namespace UiPath.Core
{
    public class SemanticallyAwareScoreEvaluator: IAttributeScoreEvaluator
    {
        private static HashSet<string> s_specialAttributes;

        static SemanticallyAwareScoreEvaluator()
        {
            s_specialAttributes = new HashSet<string>();
            s_specialAttributes.Add("tag");
            s_specialAttributes.Add("role");
        }

        public IAttributeScoreEvaluator DefaultEvaluator { get; private set; }

        public SemanticallyAwareScoreEvaluator(IAttributeScoreEvaluator defaultEvaluator)
        {
            DefaultEvaluator = defaultEvaluator;
        }

        public float Score(UiElement elem, SelectorAttribute attribute)
        {
            if (!s_specialAttributes.Contains(attribute.GetName()))
                return DefaultEvaluator.Score(elem, attribute);
            // Those two names are scored all-or-nothing: 1 when the attribute matches the element,
            // otherwise 0, with no partial credit.
            return attribute.Matches(elem) ? 1 : 0;
        }
    }
}
