namespace UiPath.Web.Client20_10
{
    using Microsoft.Rest;
    using Models;
    using System.Collections;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Extension methods for Translations.
    /// </summary>
    public static class TranslationsExtensions
    {
            /// <summary>
            /// Returns a collection of key-value based translations for the given language.
            /// </summary>
            /// <remarks>
            /// idm:translations:list
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='lang'>
            /// </param>
            public static IDictionary<string, string> GetTranslations(this ITranslations operations, string lang = default(string))
            {
                // Blocks until the translations arrive. It rethrows failures unwrapped, the same
                // way as the other synchronous wrappers.
                return operations.GetTranslationsAsync(lang).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Returns a collection of key-value based translations for the given language.
            /// </summary>
            /// <remarks>
            /// idm:translations:list
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='lang'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<IDictionary<string, string>> GetTranslationsAsync(this ITranslations operations, string lang = default(string), CancellationToken cancellationToken = default(CancellationToken))
            {
                // A null lang is passed through unchanged, and the server chooses what a missing
                // language means. The response is disposed after Body is read.
                using (var _result = await operations.GetTranslationsWithHttpMessagesAsync(lang, null, cancellationToken).ConfigureAwait(false))
                {
                    // Can be null when no body is returned. Callers should not assume an empty
                    // dictionary in that case.
                    return _result.Body;
                }
            }

    }
}
