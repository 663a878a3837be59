/*
 * Waits until an attribute of a UI element equals an expected value. The element is the Element
 * argument or, failing that, the enclosing scope's element. A background task reads the attribute
 * every 100 ms until it matches, the timeout passes or the activity is cancelled. Two strings are
 * compared with case-insensitive wildcards; any other pair is compared with object.Equals.
 */
using System.Activities;
using System.Diagnostics;
using System.Threading;
using System.ComponentModel;
using System.Threading.Tasks;
namespace UiPath.Core.Activities
{
    public class WaitAttribute : TaskAsyncCodeActivity
    {
        [RequiredArgument]
        [Category("Input")]
        public InArgument<string> Attribute { get; set; }

        [RequiredArgument]
        [Category("Input")]
        public InArgument<object> AttributeValue { get; set; }

        [Category("Common")]
        public InArgument<int> TimeoutMS { get; set; }

        [Category("Input")]
        public InArgument<UiElement> Element { get; set; }

        protected override Task ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            var existingElement = Element.Get(context);
            var contextItem = context.GetContextItem();
            var attributeName = Attribute.Get(context);
            var attributeValue = AttributeValue.Get(context);
            var timeout = context.GetValueOrDefault(TimeoutMS, 30000);
            return Task.Factory.StartNew(() => {
                UiElement uie = null;
                if (existingElement != null)
                {
                    uie = existingElement;
                }
                else
                {
                    if(contextItem is Browser)
                        uie = (contextItem as Browser).Element;
                    else
                        uie = contextItem as UiElement;
                }

                if (uie == null)
                    throw new ElementNotSetException();
                var timer = new Stopwatch();
                timer.Start();
                // On cancellation the loop ends and the task completes without an error.
                while (!cancellationToken.IsCancellationRequested)
                {
                    var item = uie.Get(attributeName, true);
                    // Wildcards apply only when both values are non-null strings. Otherwise
                    // object.Equals decides, so an int 5 never matches a string "5".
                    if ((attributeValue != null && item != null) && (attributeValue is string && item is string))
                    {
                        if (WildCardMatch(attributeValue.ToString(), item.ToString()))
                        {
                            return;
                        }
                    }
                    else if (object.Equals(attributeValue, item))
                    {
                        return;
                    }

                    // The timeout is checked only after a failed comparison, so even a timeout of
                    // 0 makes one read unless cancellation was already requested.
                    if (timer.IsRunning && timer.ElapsedMilliseconds > timeout)
                        throw new ActivityTimeoutException();
                    Thread.Sleep(100);
                }
            });
            
        }

        /// <summary>
        /// An empty pattern matches anything. Otherwise both strings are lowercased, and an exact
        /// match returns before the wildcard walk.
        /// </summary>
        private static bool WildCardMatch(string pattern, string text)
        {
            if (text == null)
                text = "";

            if (pattern == null || pattern.Equals(""))
                return true;
            text = text.ToLower();
            pattern = pattern.ToLower();
            if (text.Equals(pattern))
                return true;
            return Match(text, pattern, 0, 0);
        }
        /// <summary>
        /// Recursive matcher that walks text and pattern from the given indices. '?' consumes one
        /// character, '*' consumes any run, and a backslash makes the next pattern character
        /// literal.
        /// </summary>
        private static bool Match(string text, string pattern, int stringStartNdx, int patternStartNdx)
        {
            var pNdx = patternStartNdx;
            var sNdx = stringStartNdx;
            var pLen = pattern.Length;
            if (pLen == 1 && pattern[0] == '*')
            {
                return true;
            }
            var tLen = text.Length;
            var escaped = false;

            while (true)
            {
                // Once the text is used up, the rest of the pattern matches only if it is all
                // stars; for example, "ab" matches "ab**" but not "ab*c".
                if (sNdx >= tLen)
                {
                    for (; pNdx < pLen; pNdx++)
                    {
                        if (pattern[pNdx] != '*')
                            break;
                    }
                    return pNdx >= pLen;
                }
                if (pNdx >= pLen)
                {
                    return false;
                }

                var p = pattern[pNdx];

                if (!escaped)
                {
                    if (p == '\\')
                    {
                        pNdx++;
                        escaped = true;
                        continue;
                    }
                    if (p == '?')
                    {
                        sNdx++;
                        pNdx++;
                        continue;
                    }

                    if (p == '*')
                    {
                        char pNext = '\0';
                        if (pNdx + 1 < pLen)
                        {
                            pNext = pattern[pNdx + 1];
                        }
                        // Consecutive stars collapse into one before the backtracking below.
                        if (pNext == '*')
                        {
                            pNdx++;
                            continue;
                        }

                        pNdx++;
                        // Tries every split for the star, longest first, matching the rest of the
                        // pattern from each text position back to sNdx. For "a*c" on "abc", after
                        // 'a', position 3 leaves "c" unmatched and fails, then position 2 matches
                        // 'c'.
                        for (var i = text.Length; i >= sNdx; i--)
                        {
                            if (Match(text, pattern, i, pNdx))
                            {
                                return true;
                            }
                        }
                        return false;
                    }
                }
                else
                {
                    // An escaped character skips the wildcard checks and is compared literally
                    // below, so "\*" matches only "*".
                    escaped = false;
                }
                if (p != text[sNdx])
                {
                    return false;
                }
                sNdx++;
                pNdx++;
            }
        }
    }
}
