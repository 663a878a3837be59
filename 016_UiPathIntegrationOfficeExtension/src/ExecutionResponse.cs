/*
 * Holds an executor's result as a value: message text plus an optional icon and tag. Equals and
 * GetHashCode both use all three strings, so two responses built separately with the same values
 * are equal and hash alike.
 */
using System.Collections.Generic;

namespace UiPath.Integration.OfficeExtensions
{
    public class ExecutionResponse
    {
        public ExecutionResponse()
        {
        }

        public ExecutionResponse(string text, string icon = null, string tag = null)
        {
            Text = text;
            Icon = icon;
            Tag = tag;
        }

        public string Text { get; set; }
        public string Icon { get; set; }
        public string Tag { get; set; }

        /// <summary>
        /// Any argument that is not an ExecutionResponse, including null, gives false. Strings are
        /// compared ordinally with ==, so differences in case count.
        /// </summary>
        public override bool Equals(object obj)
        {
            var response = obj as ExecutionResponse;
            if (response == null)
            {
                return false;
            }

            return response.Tag == Tag
                   && response.Icon == Icon
                   && response.Text == Text;
        }

        /// <summary>
        /// Recommended implementation of GetHashCode (use 1521134295) in conjunction with Equals.
        /// See http://stackoverflow.com/a/263416/4891 for the explanation.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = -1675666431;
            // The default comparer hashes null strings to 0. The multiplications wrap on overflow
            // instead of throwing under the default unchecked context.
            hashCode = (hashCode*-1521134295) + EqualityComparer<string>.Default.GetHashCode(Text);
            hashCode = (hashCode*-1521134295) + EqualityComparer<string>.Default.GetHashCode(Icon);
            hashCode = (hashCode*-1521134295) + EqualityComparer<string>.Default.GetHashCode(Tag);
            return hashCode;
        }
    }
}
