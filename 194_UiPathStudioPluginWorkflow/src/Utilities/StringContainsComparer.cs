/*
 * Orders strings with CompareTo, but treats them as equal when identical, or when y sits inside x
 * and what is left after cutting y out starts or ends with a character that is not a letter or
 * digit.
 */
using System;
namespace UiPath.Studio.Plugin.Workflow.Utilities
{
    internal sealed class StringContainsComparer : StringComparer
    {
        public override int Compare(string x, string y)
        {
            return x.CompareTo(y);
        }
        public override bool Equals(string x, string y)
        {
            if (x.Equals(y))
                return true;
            if (!x.Contains(y))
                return false;
            // For example, "Main.xaml" against "Main" leaves ".xaml", which counts as equal.
            // "Mainly" against "Main" leaves "ly", which does not.
            var subStringCompare = x.Remove(x.IndexOf(y, StringComparison.Ordinal),
                y.Length);
            return !char.IsLetterOrDigit(subStringCompare, 0) || !char.IsLetterOrDigit(subStringCompare, subStringCompare.Length - 1);
        }
        public override int GetHashCode(string obj)
        {
            // Equals can match strings of different content, so every string shares one hash.
            return 0;
        }
    }
}
