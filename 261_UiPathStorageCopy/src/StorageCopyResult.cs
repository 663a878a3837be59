/*
 * Outcome of a copy run: each failed blob with its name and error message.
 */
using System.Collections.Generic;

namespace UiPath.Storage.Copy
{
	public class StorageCopyResult
	{
		public IEnumerable<BlobItemCopyResult> FailedBlobs { get; set; }  
	}

	public class BlobItemCopyResult
	{
		public string BlobName { get; set; }
		public string Error { get; set; }
	}
}
