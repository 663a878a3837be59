/*
 * Turns an argument array into a key/value dictionary. An argument read while no key is pending
 * becomes the key, with one or two leading dashes removed. The next argument becomes that key's
 * value unless it starts with a dash, in which case the pending key gets "true". For example,
 * -ExcelAddin -path 'C:\x' gives ExcelAddin=true and path=C:\x.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace UiPath.Integration.OfficeExtensions.Utils
{
    internal class CommandLineParser
    {
        /// <summary>
        /// Removes at most one leading and one trailing quote, single or double; for example,
        /// 'C:\x' becomes C:\x.
        /// </summary>
        private static readonly Regex Remover = new Regex("^['\"]?(.*?)['\"]?$",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);

        private static readonly Regex RemoverParam = new Regex("^-{1,2}(.*?)?$",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);

        public Dictionary<string, string> Parse(string[] arguments)
        {
            var parsedArgs = new Dictionary<string, string>();

            string currentKey = null;
            foreach (var tempArg in arguments)
            {
                var targ = tempArg;
                if (currentKey != null)
                {
                    // Any argument that starts with a dash, even a negative number, is read as a
                    // new key and never as a value.
                    if (targ.StartsWith("-"))
                    {
                        // A repeated key keeps its first value, and later values are dropped.
                        if (!parsedArgs.ContainsKey(currentKey))
                        {
                            parsedArgs.Add(currentKey, "true");
                        }

                        currentKey = RemoverParam.Replace(targ, "$1");
                    }
                    else
                    {
                        if (!parsedArgs.ContainsKey(currentKey))
                        {
                            targ = Remover.Replace(targ, "$1");
                            parsedArgs.Add(currentKey, targ);
                        }

                        currentKey = null;
                    }
                }
                else
                {
                    currentKey = RemoverParam.Replace(tempArg, "$1");
                }
            }

            // A key left pending at the end of the arguments is treated as a flag and gets "true".
            if ((currentKey != null) && !parsedArgs.ContainsKey(currentKey))
            {
                parsedArgs.Add(currentKey, "true");
            }

            return parsedArgs;
        }
    }
}
