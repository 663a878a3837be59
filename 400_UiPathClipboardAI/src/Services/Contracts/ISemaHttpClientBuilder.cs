/*
 * Configures and creates HTTP clients from operation context parameters. It carries operation,
 * destination, session and consumer identifiers and a build version through setters and getters,
 * and returns default request headers as a dictionary.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Models;

namespace UiPath.ClipboardAI.Services.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface ISemaHttpClientBuilder
    {
        void Initialize(OperationContextParameters parameters);

        IHttpClient Create();

        /// <summary>
        /// options may be null and is null when omitted.
        /// </summary>
        IHttpClient CreateTransient(HttpClientOptions? options = null);

        /// <summary>
        /// The returned IDisposable marks the consumer scope and should be disposed, for example
        /// with a using block.
        /// </summary>
        IDisposable CreateScopedConsumer(string consumer);

        Dictionary<string, string> GetDefaultRequestHeaders();

        OperationContextParameters GetCurrentOptions();

        void SetOperationId(string id);

        void SetDestinationId(string id);

        void SetBuildVersion(string buildVersion);

        string GetConsumer();

        string GetOperationId();

        string GetDestinationId();

        string GetSessionId();
    }
}
