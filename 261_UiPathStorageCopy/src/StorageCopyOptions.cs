/*
 * Settings for a copy run; Default sets channel capacity 50, five uploaders, 24-hour token expiry
 * and page size 150, leaving BreakOnError false.
 */
namespace UiPath.Storage.Copy
{
	public class StorageCopyOptions
	{
		public int SASTokenExpirationInHours { get; set; }
		public int MaxProducerCapacity { get; set; }
		public int NoOfUploaders { get; set; }
		public int BlobListPageSize { get; set; }
		public bool BreakOnError { get; set; }

		public static StorageCopyOptions Default => new StorageCopyOptions
		{
			MaxProducerCapacity = 50,
			NoOfUploaders = 5,
			SASTokenExpirationInHours = 24,
			BlobListPageSize = 150
		};
	}
}
