namespace UiPath.Web.Client20_10
{
    using Microsoft.Rest;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;
    using UiPath.Web.Client20_10.Models;

    /// <summary>
    /// Extension methods for FormatModule.
    /// </summary>
    public static class FormatModuleExtensions
    {
            /// <summary>
            /// Gets the generic addresses of a provided text input
            /// </summary>
            /// <remarks>
            /// Returns the generic extracted addresses of input text.&lt;p&gt;Required User Permissions:
            /// could require the following role(s): &lt;ul&gt;&lt;li&gt;DU.Derived.Read&lt;/li&gt;&lt;/ul&gt;Required
            /// License: none.
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='text'>
            /// Input string for which to get matching addresses identifiers.
            /// </param>
            /// <param name='xUIPATHOrganizationUnitId'>
            /// The identifier of the target folder (organization unit), for this request.
            /// </param>
        public static IList<DerivedValueResult> GetFormattedAddress(this IFormatModule operations, string text = "", long? xUIPATHOrganizationUnitId = default(long?))
        {
            // Blocking on the async call works without deadlocking on a UI or classic ASP.NET
            // context only because the async method uses ConfigureAwait(false) for its single
            // await. No cancellation token is passed, so this call cannot be cancelled, and
            // GetAwaiter().GetResult() rethrows the original exception rather than wrapping it in
            // an AggregateException.
            return operations.GetFormattedAddressAsync(text, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Gets the generic addresses of a provided text input
        /// </summary>
        /// <remarks>
        /// Returns the generic extracted addresses of input text.&lt;p&gt;Required User Permissions:
        /// could require the following role(s): &lt;ul&gt;&lt;li&gt;DU.Derived.Read&lt;/li&gt;&lt;/ul&gt;Required
        /// License: none.
        /// </remarks>
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        /// <param name='text'>
        /// Input string for which to get matching addresses identifiers.
        /// </param>
        /// <param name='xUIPATHOrganizationUnitId'>
        /// The identifier of the target folder (organization unit), for this request.
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
        public static async System.Threading.Tasks.Task<IList<DerivedValueResult>> GetFormattedAddressAsync(this IFormatModule operations, string text = "", long? xUIPATHOrganizationUnitId = default(long?), CancellationToken cancellationToken = default(CancellationToken))
        {
            // The response object is disposed as soon as Body is read, so only the deserialized
            // list escapes; the underlying HTTP request and response are released here. Passing
            // null for custom headers means no extra headers are added beyond the folder
            // identifier, and ConfigureAwait(false) keeps the continuation off the caller's
            // synchronization context.
            using (var _result = await operations.GetFormattedAddressWithHttpMessagesAsync(text, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
            {
                // Body may be null if the service returned no content; the list is handed to the
                // caller as is, with no empty-list substitution.
                return _result.Body;
            }
        }

            /// <summary>
            /// Gets the generic dates of a provided text input
            /// </summary>
            /// <remarks>
            /// Returns the standardized, generic formatting for dates present in the input
            /// text.&lt;p&gt;Required User Permissions: could require the following role(s):
            /// &lt;ul&gt;&lt;li&gt;DU.Derived.Read&lt;/li&gt;&lt;/ul&gt;Required License: none.
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='language'>
            /// Locale used to extract the information from the input text, in the ISO-639
            /// format ^[A-Z]{2}$ (e.g. "EN").
            /// </param>
            /// <param name='format'>
            /// (Optional) Format of the output date. It's recommended to use date time pattern
            /// accepted by the Noda Time library defined here:
            /// http://nodatime.org/2.2.x/userguide/localdatetime-patterns
            /// </param>
            /// <param name='text'>
            /// Input string for which to get matching date time identifiers.
            /// </param>
            /// <param name='xUIPATHOrganizationUnitId'>
            /// The identifier of the target folder (organization unit), for this request.
            /// </param>
        public static IList<DerivedValueResult> GetFormattedDate(this IFormatModule operations, string language = default(string), string format = "", string text = "", long? xUIPATHOrganizationUnitId = default(long?))
        {
            // Same blocking pattern as the other synchronous wrappers: it depends on the async
            // method never resuming on the captured context, and it offers no way to cancel.
            return operations.GetFormattedDateAsync(language, format, text, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Gets the generic dates of a provided text input
        /// </summary>
        /// <remarks>
        /// Returns the standardized, generic formatting for dates present in the input
        /// text.&lt;p&gt;Required User Permissions: could require the following role(s):
        /// &lt;ul&gt;&lt;li&gt;DU.Derived.Read&lt;/li&gt;&lt;/ul&gt;Required License: none.
        /// </remarks>
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        /// <param name='language'>
        /// Locale used to extract the information from the input text, in the ISO-639
        /// format ^[A-Z]{2}$ (e.g. "EN").
        /// </param>
        /// <param name='format'>
        /// (Optional) Format of the output date. It's recommended to use date time pattern
        /// accepted by the Noda Time library defined here:
        /// http://nodatime.org/2.2.x/userguide/localdatetime-patterns
        /// </param>
        /// <param name='text'>
        /// Input string for which to get matching date time identifiers.
        /// </param>
        /// <param name='xUIPATHOrganizationUnitId'>
        /// The identifier of the target folder (organization unit), for this request.
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
        public static async System.Threading.Tasks.Task<IList<DerivedValueResult>> GetFormattedDateAsync(this IFormatModule operations, string language = default(string), string format = "", string text = "", long? xUIPATHOrganizationUnitId = default(long?), CancellationToken cancellationToken = default(CancellationToken))
        {
            // Arguments are forwarded in the same order as the public signature: language, format,
            // text, folder identifier, then null custom headers and the token. Reordering the two
            // string parameters here would compile silently and swap language and format, since
            // both are strings.
            using (var _result = await operations.GetFormattedDateWithHttpMessagesAsync(language, format, text, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
            {
                // The returned list is the deserialized body; nothing is filtered or copied before
                // it is returned.
                return _result.Body;
            }
        }

            /// <summary>
            /// Gets the generic person names of a provided text input
            /// </summary>
            /// <remarks>
            /// Returns the standardized, generic formatting for person names in the provided
            /// input text.&lt;p&gt;Required User Permissions: could require the following role(s):
            /// &lt;ul&gt;&lt;li&gt;DU.Derived.Read&lt;/li&gt;&lt;/ul&gt;Required License: none.
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='text'>
            /// Input string for which to get matching person identifiers.
            /// </param>
            /// <param name='xUIPATHOrganizationUnitId'>
            /// The identifier of the target folder (organization unit), for this request.
            /// </param>
        public static IList<DerivedValueResult> GetFormattedName(this IFormatModule operations, string text = "", long? xUIPATHOrganizationUnitId = default(long?))
        {
            // Blocks the calling thread until the request completes; prefer the async form in code
            // that already runs asynchronously.
            return operations.GetFormattedNameAsync(text, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Gets the generic person names of a provided text input
        /// </summary>
        /// <remarks>
        /// Returns the standardized, generic formatting for person names in the provided
        /// input text.&lt;p&gt;Required User Permissions: could require the following role(s):
        /// &lt;ul&gt;&lt;li&gt;DU.Derived.Read&lt;/li&gt;&lt;/ul&gt;Required License: none.
        /// </remarks>
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        /// <param name='text'>
        /// Input string for which to get matching person identifiers.
        /// </param>
        /// <param name='xUIPATHOrganizationUnitId'>
        /// The identifier of the target folder (organization unit), for this request.
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
        public static async System.Threading.Tasks.Task<IList<DerivedValueResult>> GetFormattedNameAsync(this IFormatModule operations, string text = "", long? xUIPATHOrganizationUnitId = default(long?), CancellationToken cancellationToken = default(CancellationToken))
        {
            // Text defaults to an empty string rather than null, so when a caller omits it, the
            // empty value is what gets forwarded to the service call.
            using (var _result = await operations.GetFormattedNameWithHttpMessagesAsync(text, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
            {
                // The response wrapper is disposed on leaving the using block, even when reading
                // Body is the last thing done.
                return _result.Body;
            }
        }

            /// <summary>
            /// Gets the generic numbers of a provided text input
            /// </summary>
            /// <remarks>
            /// Returns the standardized, generic formatting for numbers in the provided input
            /// text.&lt;p&gt;Required User Permissions: could require the following role(s):
            /// &lt;ul&gt;&lt;li&gt;DU.Derived.Read&lt;/li&gt;&lt;/ul&gt;Required License: none.
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='language'>
            /// Locale used to extract the information from the input text, in the ISO-639
            /// format ^[A-Z]{2}$ (e.g. "EN").
            /// </param>
            /// <param name='text'>
            /// Input string for which to get matching number format identifiers.
            /// </param>
            /// <param name='xUIPATHOrganizationUnitId'>
            /// The identifier of the target folder (organization unit), for this request.
            /// </param>
        public static IList<DerivedValueResult> GetFormattedNumber(this IFormatModule operations, string language = default(string), string text = "", long? xUIPATHOrganizationUnitId = default(long?))
        {
            // The language is forwarded unchanged; no check against the documented two-letter
            // pattern is made on this side, so a malformed value only fails if the service rejects
            // it.
            return operations.GetFormattedNumberAsync(language, text, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Gets the generic numbers of a provided text input
        /// </summary>
        /// <remarks>
        /// Returns the standardized, generic formatting for numbers in the provided input
        /// text.&lt;p&gt;Required User Permissions: could require the following role(s):
        /// &lt;ul&gt;&lt;li&gt;DU.Derived.Read&lt;/li&gt;&lt;/ul&gt;Required License: none.
        /// </remarks>
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        /// <param name='language'>
        /// Locale used to extract the information from the input text, in the ISO-639
        /// format ^[A-Z]{2}$ (e.g. "EN").
        /// </param>
        /// <param name='text'>
        /// Input string for which to get matching number format identifiers.
        /// </param>
        /// <param name='xUIPATHOrganizationUnitId'>
        /// The identifier of the target folder (organization unit), for this request.
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
        public static async System.Threading.Tasks.Task<IList<DerivedValueResult>> GetFormattedNumberAsync(this IFormatModule operations, string language = default(string), string text = "", long? xUIPATHOrganizationUnitId = default(long?), CancellationToken cancellationToken = default(CancellationToken))
        {
            // Language is the first argument and text the second, matching the public signature;
            // both are strings, so their order must be kept in step by hand.
            using (var _result = await operations.GetFormattedNumberWithHttpMessagesAsync(language, text, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
            {
                // The caller receives only the body; status code and response headers are dropped
                // together with the disposed wrapper.
                return _result.Body;
            }
        }
    }
}
