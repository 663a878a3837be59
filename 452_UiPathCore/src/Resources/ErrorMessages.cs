namespace UiPath.Core.Resources
{
    /// <summary>
    /// The server's error messages (their resource file is not in the sources: the texts are
    /// given here in their plainest form). Messages with {0} are formatted with the name.
    /// </summary>
    public static class ErrorMessages
    {
        public const string ActivitiesFeedInUse = "The activities feed is in use.";
        public const string AlertsBothTenantIdAndUserIdsAreSet = "An alert goes either to tenants or to users, not both.";
        public const string AssetDoesNotExist = "The {0} does not exist.";
        public const string AssetTypeNonUpdatable = "The type of an asset can't be changed.";
        public const string CannotConnectToPackagesRepository = "Cannot connect to the packages repository.";
        public const string CannotDeletePackage = "The package can't be deleted.";
        public const string CyberarkCredentialsNotEditable = "Credentials kept in the credential vault can't be edited here.";
        public const string EmptyNofiticationName = "The notification name is empty.";
        public const string EntityDoesNotExist = "The {0} does not exist.";
        public const string EnvironmentHasReleases = "The environment has processes.";
        public const string EnvironmentHasRobots = "The environment has robots.";
        public const string InconsistentData = "The data is inconsistent.";
        public const string InvalidLicenseFormat = "The license has an invalid format.";
        public const string InvalidReleaseKey = "No process has this key.";
        public const string InvalidTarget = "The job target is invalid.";
        public const string KeyAlreadyUsed = "The key of this {0} is already used.";
        public const string LicenseUsedByAnotherTenant = "The license is used by another tenant.";
        public const string NameAlreadyUsed = "The name {0} is already used.";
        public const string NoRobotsAvailable = "No robots are available.";
        public const string OrganizationHasEntities = "The organization unit still has entities.";
        public const string SchedulesCouldntBeEnabledDisabled = "The schedules could not be enabled or disabled.";
        public const string TenantFeedInUse = "The tenant feed is in use.";
        public const string UndefinedJob = "The job does not exist.";
        public const string UndefinedJobsForStop = "No jobs to stop.";
    }
}
