/*
 * Turns the autocomplete context's data source into SimplePresentationFileOptions that describe
 * which presentation file to open. TryExtractPresentationOptions dispatches on the data source
 * type: a PowerPointApplicationScope activity is read through ExtractFromCard and
 * GetPropertyFromCard, and a string dictionary through ExtractFromDictionary. Paths pass through
 * an optional expander function taken from the context, and a null result from either extractor
 * makes the method return false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Activities.Contracts.Services;
using static UiPath.Activities.Contracts.Services.AutoCompleteService;
using UiPath.Presentations.PresentationFile;

namespace UiPath.Presentations.Activities.Design.Services.Helpers
{
    internal static class PresentationOptionsHelper
    {
        public static bool TryExtractPresentationOptions(IReadOnlyDictionary<string, object> context, out SimplePresentationFileOptions presentationOptions)
        {
            // A missing context or data-source key is an error, while a present key holding null
            // just returns false below.
            if (context == null || !context.ContainsKey(ContextKeys.DataSource))
            {
                throw new NotSupportedException("Data source key is missing from the autocomplete context");
            }

            // Without a StringExpanderFunction entry of this exact delegate type, paths are used
            // unchanged.
            Func<string, string> expanderFunc = s => s;
            if (context.TryGetValue("StringExpanderFunction", out var contextExpander) && contextExpander is Func<string, string> expander)
            {
                expanderFunc = expander;
            }

            if (context[ContextKeys.DataSource] is null)
            {
                presentationOptions = null;
                return false;
            }

            if (context[ContextKeys.DataSource] is PowerPointApplicationScope presentationCard)
            {
                presentationOptions = ExtractFromCard(presentationCard, expanderFunc);
                if (presentationOptions != null)
                {
                    return true;
                }
            }
            else if (context[ContextKeys.DataSource] is Dictionary<string, string> dictionary)
            {
                presentationOptions = ExtractFromDictionary(dictionary, expanderFunc);
                if (presentationOptions != null)
                {
                    return true;
                }
            }
            else
            {
                throw new NotSupportedException($"Invalid context type {context[ContextKeys.DataSource]?.GetType()}");
            }

            return false;
        }

        /// <summary>
        /// Only a PresentationPath entry is required; its value is expanded, while Password is
        /// copied as is and is null when absent.
        /// </summary>
        private static SimplePresentationFileOptions? ExtractFromDictionary(Dictionary<string, string> dictionary, Func<string, string> expanderFunc)
        {
            if (dictionary?.ContainsKey("PresentationPath") != true)
            {
                return null;
            }

            return new SimplePresentationFileOptions
            {
                FilePath = expanderFunc(dictionary["PresentationPath"]),
                Password = dictionary.GetValueOrDefault("Password")
            };
        }

        private static SimplePresentationFileOptions? ExtractFromCard(PowerPointApplicationScope presentationCard, Func<string, string> expanderFunc)
        {
            var presentationPath = GetPropertyFromCard(presentationCard, card => card.PresentationPath?.Expression, expanderFunc);
            // Passwords get no expander, so GetPropertyFromCard returns them only when they are
            // literal strings.
            var password = GetPropertyFromCard(presentationCard, card => card.Password?.Expression, null);
            var editPassword = GetPropertyFromCard(presentationCard, card => card.EditPassword?.Expression, null);
            bool useThemeFile = presentationCard.UseThemeFile;
            var templatePath = GetPropertyFromCard(presentationCard, card => card.TemplatePath?.Expression, expanderFunc);

            // A path without an extension gets .pptx appended: Report becomes Report.pptx, while
            // Report.ppt stays as it is.
            if (!(presentationPath.IsNullOrEmpty() || System.IO.Path.HasExtension(presentationPath)))
            {
                presentationPath += ".pptx";
            }
            SimplePresentationFileOptions options = new SimplePresentationFileOptions
            {
                FilePath = presentationPath,
                Password = password,
                EditPassword = editPassword,
                UseTemplateFile = useThemeFile,
                TemplatePath = templatePath
            };
            // Options that fail AreValid give null, which the caller turns into a false result.
            return options.AreValid() ? options : null;
        }

        /// <summary>
        /// Resolves an activity argument to plain text: a literal returns its value unexpanded,
        /// another text expression returns the expander's output only when it differs from the
        /// input, and anything else gives null.
        /// </summary>
        private static string? GetPropertyFromCard(PowerPointApplicationScope card,
            Func<PowerPointApplicationScope, System.Activities.Activity<string>> propertyExpressionFunc, Func<string, string> expanderFunc)
        {
            var property = propertyExpressionFunc(card);
            if (property == null)
            {
                return null;
            }

            if (property is System.Activities.Expressions.Literal<string> literal)
            {
                return literal.Value;
            }

            var expression = (property as System.Activities.Expressions.ITextExpression)?.ExpressionText;
            if (expression != null && expanderFunc != null)
            {
                var process = expanderFunc(expression);
                // An unchanged result counts as unresolved, so with the default identity expander
                // every non-literal expression gives null.
                if (process != expression)
                {
                    return process;
                }
            }

            return null;
        }
    }
}
