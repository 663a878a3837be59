/*
 * Dictionary keys for licensingModelData. SecurityHelper matches these exact strings against the
 * license.
 */
namespace UiPath.Licensing.Library.Core
{
	public static class LicensingModelDataConstants
	{
		public const string INSTANCE_ID = "instanceId";
		public const string USER_ID = "userId";
		public const string MACHINE_ID = "machineId";
		public const string ACCOUNT_ID = "accountId";
	}
}
