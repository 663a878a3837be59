/*
 * These are convenience wrappers over an IExternalIdentityProvider instance for listing, creating,
 * reading, updating, deleting, generating a template for and setting the exclusive flag of
 * external identity providers. Every method forwards its arguments to the matching
 * WithHttpMessagesAsync operation, passes null as the argument just before the cancellation token,
 * and awaits with ConfigureAwait(false). The four value-returning methods hand back only the
 * response Body. The three methods with no result (update, delete, set-exclusive) dispose the
 * response as soon as the await completes. No state is shared between calls, so the methods can be
 * called in any order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using UiPath.IdentityServer.Client.Models;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// Extension methods for ExternalIdentityProvider.
    /// </summary>
    public static class ExternalIdentityProviderExtensions
    {
            /// <param name='partitionGlobalId'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<System.Collections.Generic.IList<UiPath.IdentityServer.Client.Models.ExternalIdentityProviderDto>> GetExternalIdentityProvidersAsync(this IExternalIdentityProvider operations, System.Guid? partitionGlobalId = default(System.Guid?), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // The nullable partitionGlobalId defaults to null and is passed through unchanged,
                // so omitting it sends a null value rather than an empty Guid.
                // ConfigureAwait(false) means the rest of the method does not resume on the
                // caller's captured synchronization context.
                using (var _result = await operations.GetExternalIdentityProvidersWithHttpMessagesAsync(partitionGlobalId, null, cancellationToken).ConfigureAwait(false))
                {
                    // The return inside the using block reads Body first and disposes the response
                    // wrapper when the block exits. Callers get only the deserialized list and
                    // never see the status code or headers.
                    return _result.Body;
                }
            }

            /// <param name='body'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellationToken to use.
            /// </param>
            public static async System.Threading.Tasks.Task<UiPath.IdentityServer.Client.Models.ExternalIdentityProviderDto> CreateExternalIdentityProviderAsync(this IExternalIdentityProvider operations, UiPath.IdentityServer.Client.Models.CreateExternalIdentityProviderCommand body = default(UiPath.IdentityServer.Client.Models.CreateExternalIdentityProviderCommand), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // The command defaults to null and is forwarded as-is with no check, so whatever
                // the operation does with a null body applies unchanged.
                using (var _result = await operations.CreateExternalIdentityProviderWithHttpMessagesAsync(body, null, cancellationToken).ConfigureAwait(false))
                {
                    // The pattern is the same as the list call: only the created provider DTO
                    // escapes, and the response wrapper is disposed on leaving the block.
                    return _result.Body;
                }
            }

            /// <param name='externalIdentityProviderId'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<UiPath.IdentityServer.Client.Models.ExternalIdentityProviderDto> GetExternalIdentityProviderAsync(this IExternalIdentityProvider operations, int externalIdentityProviderId, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // The integer id is forwarded without any range check, so values such as 0 or -1
                // reach the operation as given.
                using (var _result = await operations.GetExternalIdentityProviderWithHttpMessagesAsync(externalIdentityProviderId, null, cancellationToken).ConfigureAwait(false))
                {
                    // The single provider DTO is read from Body before the response is disposed.
                    return _result.Body;
                }
            }

            /// <param name='externalIdentityProviderId'>
            /// </param>
            /// <param name='body'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellationToken to use.
            /// </param>
            public static async System.Threading.Tasks.Task UpdateExternalIdentityProviderAsync(this IExternalIdentityProvider operations, int externalIdentityProviderId, UiPath.IdentityServer.Client.Models.UpdateExternalIdentityProviderCommand body = default(UiPath.IdentityServer.Client.Models.UpdateExternalIdentityProviderCommand), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                (await operations.UpdateExternalIdentityProviderWithHttpMessagesAsync(externalIdentityProviderId, body, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }

            /// <param name='externalIdentityProviderId'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellationToken to use.
            /// </param>
            public static async System.Threading.Tasks.Task DeleteAsync(this IExternalIdentityProvider operations, int externalIdentityProviderId, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                (await operations.DeleteWithHttpMessagesAsync(externalIdentityProviderId, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }

            /// <param name='body'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<UiPath.IdentityServer.Client.Models.ExternalIdentityProviderDto> GenerateTemplateAsync(this IExternalIdentityProvider operations, UiPath.IdentityServer.Client.Models.CreateExternalIdentityProviderCommand body = default(UiPath.IdentityServer.Client.Models.CreateExternalIdentityProviderCommand), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // This method takes the same command type as CreateExternalIdentityProviderAsync
                // and returns the same DTO type. The only visible difference is which operation it
                // calls, GenerateTemplateWithHttpMessagesAsync.
                using (var _result = await operations.GenerateTemplateWithHttpMessagesAsync(body, null, cancellationToken).ConfigureAwait(false))
                {
                    // The generated template DTO is returned from Body, and the response wrapper
                    // is then disposed like in the other value-returning wrappers.
                    return _result.Body;
                }
            }

            /// <param name='externalIdentityProviderId'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task SetIsExclusiveAsync(this IExternalIdentityProvider operations, int externalIdentityProviderId, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                (await operations.SetIsExclusiveWithHttpMessagesAsync(externalIdentityProviderId, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }

    }
}
