namespace UiPath.Kms.Infrastructure
{
    /// <summary>
    /// Feature switches of the service, read through the options snapshot.
    /// </summary>
    public class KmsFeatureFlags
    {
        /// <summary>
        /// Turns on the token kind and partition check of <see cref="UiPath.KMS.Controllers.ValidatePartitionAttribute"/>.
        /// </summary>
        public bool KmsUserTokenPartitionCheck { get; set; }
    }
}
