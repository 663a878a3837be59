namespace UiPath.Web.Client19_10
{
    using Microsoft.Rest;
    using System;
    using System.Net.Http;

    /// <summary>
    /// The client of this API version: each operation group is a property, and every request goes
    /// to <see cref="WebApiClientBase{TClient}.BaseUri"/> with the given credentials.
    /// </summary>
    public partial class WebApiClient : WebApiClientBase<WebApiClient>
    {
        public WebApiClient(Uri baseUri, ServiceClientCredentials credentials = null, params DelegatingHandler[] handlers) : base(baseUri, credentials, handlers)
        {
            Maintenance = new Maintenance(this);
            Queues = new Queues(this);
            RobotsService = new RobotsService(this);
        }

        public virtual IMaintenance Maintenance { get; private set; }

        public virtual IQueues Queues { get; private set; }

        public virtual IRobotsService RobotsService { get; private set; }
    }
}
