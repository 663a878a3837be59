/*
 * A token whose text, type and depth can be set freely, but whose start, end and argument
 * expressions are read-only to outside callers and can only be assigned through the internal
 * setters, within this assembly.
 */
using System;
using UiPath.Activities.Contracts.CodeAnalysis;

namespace UiPath.Studio.Plugin.Workflow.CodeAnalysis.ExpressionTokens
{
    public sealed class GenericFlatExpressionToken : FlatExpressionToken
    {
        /// <summary>
        /// These stay at 0, 0 and null until the matching Set method is called.
        /// </summary>
        private int _startPos;
        private int _endPos;
        private string[] _argumentExpressions;

        public override string StringRepresentation { get; set; }
        public override TokenType Type { get; set; }
        public override int DepthLevel { get; set; }
        public override int StartPos => _startPos;
        public override int EndPos => _endPos;
        public override string[] ArgumentExpressions => _argumentExpressions;

        internal void SetStartPos(int value)
        {
            _startPos = value;
        }

        internal void SetEndPos(int value)
        {
            _endPos = value;
        }

        internal void SetArgumentExpressions(string[] value)
        {
            _argumentExpressions = value;
        }
    }
}
