namespace UiPath.Web.Client20_4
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
            BlobFileAccess = new BlobFileAccess(this);
            DataRetentionPolicies = new DataRetentionPolicies(this);
            DirectoryService = new DirectoryService(this);
            ErrorLogsMonitoring = new ErrorLogsMonitoring(this);
            Features = new Features(this);
            JobTriggers = new JobTriggers(this);
            JobsMonitoring = new JobsMonitoring(this);
            LicensesNamedUser = new LicensesNamedUser(this);
            LicensesRuntime = new LicensesRuntime(this);
            Licensing = new Licensing(this);
            Logs = new Logs(this);
            MachinesMonitoring = new MachinesMonitoring(this);
            Maintenance = new Maintenance(this);
            Management = new Management(this);
            Media = new Media(this);
            QueueItemEvents = new QueueItemEvents(this);
            Queues = new Queues(this);
            QueuesMonitoring = new QueuesMonitoring(this);
            QueuesSlaMonitoring = new QueuesSlaMonitoring(this);
            RobotsMonitoring = new RobotsMonitoring(this);
            RobotsService = new RobotsService(this);
            TestSupport = new TestSupport(this);
            Token = new Token(this);
            Translations = new Translations(this);
        }

        public virtual IBlobFileAccess BlobFileAccess { get; private set; }

        public virtual IDataRetentionPolicies DataRetentionPolicies { get; private set; }

        public virtual IDirectoryService DirectoryService { get; private set; }

        public virtual IErrorLogsMonitoring ErrorLogsMonitoring { get; private set; }

        public virtual IFeatures Features { get; private set; }

        public virtual IJobTriggers JobTriggers { get; private set; }

        public virtual IJobsMonitoring JobsMonitoring { get; private set; }

        public virtual ILicensesNamedUser LicensesNamedUser { get; private set; }

        public virtual ILicensesRuntime LicensesRuntime { get; private set; }

        public virtual ILicensing Licensing { get; private set; }

        public virtual ILogs Logs { get; private set; }

        public virtual IMachinesMonitoring MachinesMonitoring { get; private set; }

        public virtual IMaintenance Maintenance { get; private set; }

        public virtual IManagement Management { get; private set; }

        public virtual IMedia Media { get; private set; }

        public virtual IQueueItemEvents QueueItemEvents { get; private set; }

        public virtual IQueues Queues { get; private set; }

        public virtual IQueuesMonitoring QueuesMonitoring { get; private set; }

        public virtual IQueuesSlaMonitoring QueuesSlaMonitoring { get; private set; }

        public virtual IRobotsMonitoring RobotsMonitoring { get; private set; }

        public virtual IRobotsService RobotsService { get; private set; }

        public virtual ITestSupport TestSupport { get; private set; }

        public virtual IToken Token { get; private set; }

        public virtual ITranslations Translations { get; private set; }
    }
}
