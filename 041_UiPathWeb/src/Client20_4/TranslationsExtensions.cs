namespace UiPath.Web.Client20_4
{
    using Microsoft.Rest;
    using Models;
    using System;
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
            /// Gets the translations for the given language.
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            public static IDictionary<string, string> GetTranslations(this ITranslations operations, string lang)
            {
                // Blocking wrapper over GetTranslationsAsync, which passes the lang value through
                // unchanged.
                return operations.GetTranslationsAsync(lang).GetAwaiter().GetResult();
            }
    
            /// <summary>
            /// Gets the translations for the given language.
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<IDictionary<string, string>> GetTranslationsAsync(this ITranslations operations, string lang, CancellationToken cancellationToken = default(CancellationToken))
            {
                // Disposing the wrapper releases the HTTP response. The dictionary has already
                // been deserialized, so it is not affected.
                using (var _result = await operations.GetTranslationsWithHttpMessagesAsync(lang, null, cancellationToken).ConfigureAwait(false))
                {
                    // Returns the key/value map as deserialized, which may be null.
                    return _result.Body;
                }
            }
    
    }
}
