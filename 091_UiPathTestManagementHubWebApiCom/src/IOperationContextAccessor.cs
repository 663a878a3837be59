using System;
using System.Threading;

namespace UiPath.TestManagementHub.WebApiCommon
{
    /// <summary>
    /// A serviceable context accessor that manages and stores the operation context
    /// in the <see cref="System.Threading.ExecutionContext"/> <see href="https://docs.microsoft.com/en-us/dotnet/api/system.threading.executioncontext">AsyncLocal</see> 
    /// making it ambiently available to all methods of a async execution graph
    /// </summary>
    /// <remarks>
    /// For per-request setup the SetScoped method allows certain fields of the operational context to be
    /// configured for the execution path of the current request
    /// </remarks>
    public interface IOperationContextAccessor
    {
        /// <summary>
        /// Gets or replaces the ambiant operation context
        /// </summary>
        OperationContext OperationContext { get; set; }

        /// <summary>
        /// Gets the cancellation token of the current operational context
        /// </summary>
        CancellationToken CancellationToken { get; }

        /// <summary>
        /// Updates only the fields of the initial operation context that are being 
        /// provided with the <see href="setupContext"/> delegate. The function must not mutate any property of the context that are not intented to be updated.
        /// When the returned object gets disposed the old context is restored. <br />
        /// All fields of the newly created context are being inherited from the old one.
        /// </summary>
        /// <param name="setupContext">The redefinition function of certain fields to be overable</param>
        /// <example>
        /// using var tenantScope = _operationContextAccessor.SetScoped(ctx => ctx.WithTenant(PORTAL_TENANT, TENANT_NAME))
        /// {
        ///     // do some work here with the new context
        ///     // {op-ctx}.WithTenant(PORTAL_TENANT, TENANT_NAME).WithAccount(newContext.AccountId, newContext.AccountName)
        /// }
        /// // the old context is retained after disposal of the return object
        /// </example>
        /// <returns>A IDisposable object used in scenarios of delimited execution</returns>
        IDisposable SetScoped(Action<OperationContext> setupContext = null);
    }
}
