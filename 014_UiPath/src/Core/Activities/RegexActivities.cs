using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;

namespace UiPath.Core.Activities
{
    /// <summary>Replaces every match of the pattern in the input with the replacement.</summary>
    public class Replace : CodeActivity<string>
    {
        [RequiredArgument]
        [Category("Input")]
        public InArgument<string> Input { get; set; }

        [RequiredArgument]
        [Category("Input")]
        public InArgument<string> Pattern { get; set; }

        [Category("Input")]
        public InArgument<string> Replacement { get; set; }

        [Category("Input")]
        public RegexOptions RegexOption { get; set; }

        protected override string Execute(CodeActivityContext context)
        {
            return Regex.Replace(Input.Get(context), Pattern.Get(context), Replacement.Get(context) ?? string.Empty, RegexOption);
        }
    }

    /// <summary>Whether the pattern matches anywhere in the input.</summary>
    public class IsMatch : CodeActivity<bool>
    {
        [RequiredArgument]
        [Category("Input")]
        public InArgument<string> Input { get; set; }

        [RequiredArgument]
        [Category("Input")]
        public InArgument<string> Pattern { get; set; }

        [Category("Input")]
        public RegexOptions RegexOption { get; set; }

        protected override bool Execute(CodeActivityContext context)
        {
            return Regex.IsMatch(Input.Get(context), Pattern.Get(context), RegexOption);
        }
    }

    /// <summary>Every match of the pattern in the input, in order.</summary>
    public class Matches : CodeActivity<IEnumerable<Match>>
    {
        [RequiredArgument]
        [Category("Input")]
        public InArgument<string> Input { get; set; }

        [RequiredArgument]
        [Category("Input")]
        public InArgument<string> Pattern { get; set; }

        [Category("Input")]
        public RegexOptions RegexOption { get; set; }

        protected override IEnumerable<Match> Execute(CodeActivityContext context)
        {
            var matches = new List<Match>();
            foreach (Match match in Regex.Matches(Input.Get(context), Pattern.Get(context), RegexOption))
            {
                matches.Add(match);
            }
            return matches;
        }
    }
}
