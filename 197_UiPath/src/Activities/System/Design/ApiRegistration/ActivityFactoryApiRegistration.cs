/*
 * Registers activity factories with the designer's activity factory service, so that a given name
 * can be turned into a new, preconfigured activity. Each registration pairs a lambda with one of
 * three string constants, and each constant is shared by a group of activities. The lambda copies
 * the received name into the activity's name-bearing property. Registration happens only when the
 * host reports the ActivityFactoryV1 feature, because ApiRegistrationBase.Initialize runs
 * CanPerformRegistration before PerformRegistration.
 */
using System.Activities;
using UiPath.Core.Activities;

namespace UiPath.Activities.System.Design.ApiRegistration
{
    internal sealed class ActivityFactoryApiRegistration : ApiRegistrationBase
    {
        public override bool CanPerformRegistration(UiPath.Studio.Activities.Api.IWorkflowDesignApi api)
        {
            // The null check comes first, so HasFeature is never called on a null api. A false
            // result makes Initialize skip PerformRegistration entirely.
            return api != null
                && api.HasFeature("ActivityFactoryV1");
        }

        protected override void PerformRegistration(UiPath.Studio.Activities.Api.IWorkflowDesignApi api)
        {
            // One constant is shared by the four asset and credential factories below, and each
            // later group passes its own constant as the second Register argument.
            const string getRobotAssetDisplayName = "dcc8c11e-9e8d-4b78-8d9b-c9b477bbea9e";
            api.ActivityFactory.Register(name => new GetRobotAsset { AssetName = name }, getRobotAssetDisplayName);
            api.ActivityFactory.Register(name => new GetRobotCredential { AssetName = name }, getRobotAssetDisplayName);
            api.ActivityFactory.Register(name => new SetAsset { AssetName = name }, getRobotAssetDisplayName);
            api.ActivityFactory.Register(name => new SetCredential { CredentialName = name }, getRobotAssetDisplayName);

            const string queuesDisplayName = "3c1ba64e-b67e-45de-870d-42dc043690bd";
            // Queue activities differ in which property receives the name: some set QueueType and
            // others set QueueName.
            api.ActivityFactory.Register(name => new AddAndProcessQueueItem { QueueType = name },
                queuesDisplayName);
            api.ActivityFactory.Register(name => new AddQueueItem { QueueType = name }, queuesDisplayName);
            api.ActivityFactory.Register(name => new AddTransactionItem { QueueType = name }, queuesDisplayName);
            api.ActivityFactory.Register(name => new BulkAddQueueItems { QueueName = name }, queuesDisplayName);
            api.ActivityFactory.Register(name => new GetQueueItems { QueueName = name }, queuesDisplayName);
            api.ActivityFactory.Register(name => new GetQueueItem { QueueType = name }, queuesDisplayName);
            api.ActivityFactory.Register(name => new WaitQueueItem { QueueName = name }, queuesDisplayName);

            const string processesDisplayName = "c5afccd8-848d-47ab-b7ab-70dfda06afef";
            api.ActivityFactory.Register(name => new StartJob { ProcessName = name },
                processesDisplayName);
            api.ActivityFactory.Register(name => new InvokeProcess { ProcessName = name },
                processesDisplayName);
            api.ActivityFactory.Register(name => new BeginProcess { ProcessName = name },
                processesDisplayName);
        }
    }
}
