/*
 * HttpMessageHandlerBuilder for the HTTP client factory that starts with a TmHttpClientHandler as
 * its primary handler and the given service provider as Services. Build wraps the primary handler
 * in AdditionalHandlers through CreateHandlerPipeline; the first handler in the list becomes the
 * outermost.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Microsoft.Extensions.Http;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Common.Configurations;

namespace UiPath.TestManagementHub.Common;

public class TmHttpMessageHandlerBuilder : HttpMessageHandlerBuilder
{
    /// <summary>
    /// Starts empty; the factory's configuration actions add delegating handlers before Build is
    /// called.
    /// </summary>
    public override IList<DelegatingHandler> AdditionalHandlers { get; } = new List<DelegatingHandler>();

    public TmHttpMessageHandlerBuilder(
        IOptions<BasicConfiguration> basicConfiguration,
        IServiceProvider serviceProvider)
    {
        // https://stackoverflow.com/a/57092372/1580088
        // This allows ServiceLifetimeScopeHandler to work
        Services = serviceProvider;

        // The ConfigurePrimaryHttpMessageHandler adds behaviour to this PrimaryHandler when it is constructed.
        PrimaryHandler = new TmHttpClientHandler(basicConfiguration.Value);
    }

    public override string Name { get; set; }

    public override HttpMessageHandler PrimaryHandler { get; set; }

    public override IServiceProvider Services { get; }

    public override HttpMessageHandler Build()
    {
        // PrimaryHandler has a public setter, so configuration can replace it; a null value is
        // rejected here.
        if (PrimaryHandler == null)
        {
            var msg = "The 'PrimaryHandler' must not be null.";
            throw new InvalidOperationException(msg);
        }

        return
            CreateHandlerPipeline(PrimaryHandler, AdditionalHandlers);
    }
}
