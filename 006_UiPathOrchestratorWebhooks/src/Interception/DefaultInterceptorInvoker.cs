/*
 * Runs the registered interceptors for an event's runtime type without reflection on every call.
 * The first event of each Type string builds a typed delegate through a generic FuncBuilder, and
 * that delegate is cached under the string. Later events with the same name reuse the cached
 * delegate. Each call of a delegate opens the event's tenant and user session, a new unit of work
 * and a child scope, then runs the interceptors in order until one sets Cancel.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Uow;
using Abp.Runtime.Session;
using Castle.Core.Logging;
using UiPath.Orchestrator.Webhooks.Dto;

namespace UiPath.Orchestrator.Webhooks.Interception;

/// <summary>
///     Re-usable invoker of event interceptors.
/// <para/>
/// Performance considerations: Interceptors for each event type are invoked using a dynamically
/// built function consisting of code similar to the example below:
/// <c>
///    var interceptors = _resolver.ResolveAll(typeof(IWebhookEventInterceptor&lt;T>[]);
///    foreach (var interceptor in interceptors)
///    {
///        await interceptor.OnExecutionAsync(eventDto, ctx);
///    }
///    return Task.CompletedTask;
/// </c>
/// </summary>
internal sealed class DefaultInterceptorInvoker : IWebhookEventInterceptorInvoker
{
    /// <summary>
    /// Sentinel for event types that have no interceptor registration. It is compared by reference
    /// so the invoker can skip the call and the debug log entirely.
    /// </summary>
    private static readonly Func<WebhookEventDto, WebhookEventFilterContext, Task> Noop =
        (e, c) => Task.CompletedTask;

    private readonly IUnitOfWorkManager _uowManager;
    private readonly IAbpSession _abpSession;
    private readonly IIocResolver _resolver;
    private readonly ILogger _logger;
    /// <summary>
    /// Order must match the FuncBuilder constructor parameters (unit of work manager, session,
    /// resolver), because Activator passes them positionally.
    /// </summary>
    private readonly object[] _ctorParams;
    /// <summary>
    /// Keyed by the event's Type string, not its CLR type. The CLR type of the first event seen
    /// with a given name decides which builder is made.
    /// </summary>
    private readonly ConcurrentDictionary<string, Func<WebhookEventDto, WebhookEventFilterContext, Task>> _filterInvocationCache =
        new ConcurrentDictionary<string, Func<WebhookEventDto, WebhookEventFilterContext, Task>>();

    public DefaultInterceptorInvoker(IIocResolver resolver, IUnitOfWorkManager uowManager, IAbpSession abpSession, ILogger logger)
    {
        _uowManager = uowManager;
        _abpSession = abpSession;
        _resolver = resolver;
        _logger = logger;
        _ctorParams = new object[] { _uowManager, _abpSession, _resolver };
    }

    /// <summary>
    /// A null event or an event with a null Type returns without doing anything.
    /// </summary>
    public async Task InvokeInterceptorsAsync(WebhookEventDto eventDto, WebhookEventFilterContext context)
    {
        if (eventDto?.Type is null)
        {
            return;
        }

        // ConcurrentDictionary may run this factory more than once under concurrent first calls,
        // but only one resulting delegate is stored and returned to all callers.
        var invoker = _filterInvocationCache.GetOrAdd(eventDto.Type, (eventType) =>
        {
            // Closes FuncBuilder over the runtime type of the event, e.g. PingEventDto, not the
            // static WebhookEventDto type.
            var builderType = typeof(FuncBuilder<>).MakeGenericType(eventDto.GetType());
            return ((IFuncBuilder)Activator.CreateInstance(builderType, _ctorParams)).CreateInvoker();
        });

        if (!ReferenceEquals(invoker, Noop))
        {
            if (_logger.IsDebugEnabled)
            {
                _logger.Debug("Invoking webhook event filters for " + eventDto);
            }
            await invoker(eventDto, context);
        }
    }

    /// <summary>
    ///     Allows on-demand creation of event dervied type-specific invocation methods.
    ///     Closes over type argument of the event derived type in order to avoid costly
    ///     <see cref="MethodInfo.Invoke(object?, object?[]?)"/> calls and expensive type conversions when calling
    ///     <c>OnExecutionAsync()</c> on a <see cref="IWebhookEventInterceptor{TPayload}"/>.
    /// </summary>
    private class FuncBuilder<TPayload> : IFuncBuilder where TPayload : WebhookEventDto
    {
        private readonly IUnitOfWorkManager _uowManager;
        private readonly IAbpSession _abpSession;
        private readonly IIocResolver _resolver;

        public FuncBuilder(IUnitOfWorkManager uowManager, IAbpSession abpSession, IIocResolver resolver)
        {
            _uowManager = uowManager;
            _abpSession = abpSession;
            _resolver = resolver;
        }

        public Func<WebhookEventDto, WebhookEventFilterContext, Task> CreateInvoker()
        {
            // Checked once, when the delegate is built. Because the result is cached, an event
            // type with no registration at its first invocation keeps getting Noop.
            if (!_resolver.IsRegistered(typeof(IWebhookEventInterceptor<TPayload>)))
            {
                return Noop;
            }
            
            // Usings dispose in reverse: scope, then unit of work, then session. If an interceptor
            // throws, CompleteAsync is never reached before the unit of work is disposed.
            return async (dto, ctx) =>
            {
                using (_abpSession.Use(dto.TenantId, dto.UserId))
                using (var tx = _uowManager.Begin(System.Transactions.TransactionScopeOption.RequiresNew))
                using (var scope = _resolver.CreateScope())
                {
                    var eventDto = (TPayload)dto;
                    var interceptors = scope.ResolveAll<IWebhookEventInterceptor<TPayload>>();

                    foreach (var interceptor in interceptors)
                    {
                        await interceptor.OnExecutionAsync(eventDto, ctx);
                        // Interceptors after the one that sets Cancel do not run, but the unit of
                        // work is still completed.
                        if (ctx.Cancel)
                        {
                            break;
                        }
                    }
                    await tx.CompleteAsync();
                }
            };
        }
    }

    /// <summary>
    /// Non-generic view of FuncBuilder, so the instance created by Activator can be called without
    /// knowing TPayload.
    /// </summary>
    private interface IFuncBuilder
    {
        Func<WebhookEventDto, WebhookEventFilterContext, Task> CreateInvoker();
    }
}
